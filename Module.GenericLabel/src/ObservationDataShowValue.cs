/*
 * Forwards a variable's raw value as text through the module callback. The constructor fixes the
 * scope to "GLOBAL" and the language to "en". A language change resends the last value unchanged.
 */
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataShowValue : ObservationDataBase
    {
        private const int _ciValueHandle = 0;
        private string _strLastValue;

        public ObservationDataShowValue(string bstrParameter,
            enumSDKAccessType enAccessType, int lInHandle, int lOutHandle)
            : base("", "GLOBAL", bstrParameter, "en", enAccessType, lInHandle, lOutHandle)
        {
        }

        // methods
        protected override void OnInitialized()
        {
            StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_Value,_ciValueHandle);
        }

        protected override void OnRelease()
        {
            StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_Value);
            // Cleared so that a language change after release sends nothing.
            _strLastValue = null;
        }

        internal override void OnLanguageChange(string strNewLangId)
        {
            if (_strLastValue!=null)
                ModData.Callback.Update(HandleUpdate, _strLastValue);
        }

        public override void Update(int hObserver, object varNewValue)
        {
  
            // Null becomes an empty string, which still counts as a received value for
            // OnLanguageChange.
            _strLastValue = varNewValue != null ? varNewValue.ToString() : "";
            ModData.Callback.Update(HandleUpdate, _strLastValue);
        }
    }
}
