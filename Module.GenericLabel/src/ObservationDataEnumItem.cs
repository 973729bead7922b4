/*
 * Reports the text of one fixed enum item, given by EnumIndex, through the module callback. When
 * the parameter's enumeration is conditional, it observes the extended valid-enum list and takes
 * the DD string from the entry whose index matches. Otherwise it reports the item straight away
 * with an empty DD string. A parameter data change re-runs that choice.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataEnumItem : ObservationDataBase
    {
        private const int _ciLabelRefHandle = 0;
        public long EnumIndex { get; }
        /// <summary>
        /// Empty means no DD string has been found yet, so UpdateData starts the list observation
        /// instead of reporting.
        /// </summary>
        private string _strLastDDString = "";

        public ObservationDataEnumItem(string bstrLanguageId, string bstrScope, string bstrParameter,
            string strCurrentLanguage, enumSDKAccessType enAccessType, long lEnumItemIndex, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {   
            EnumIndex = lEnumItemIndex;
        }

        // methods
        protected override void OnInitialized()
        {
            UpdateData();
        }

        protected override void OnRelease()
        {

        }

        protected override void OnParamDataChange(IParamData pParamData)
        {
            UpdateData();
        }

        public override void Update(int hObserver, object varNewValue)
        {
            // Entries are "index:DDString", and only the first entry matching EnumIndex is used; a
            // list without it sends no update. An entry without ':' throws here, since this loop
            // has no catch.
            if (varNewValue is Array)
            {
                foreach (string strExtItem in (Array)varNewValue)
                {
                    if (Convert.ToInt64(strExtItem.Substring(0, strExtItem.IndexOf(':'))) == EnumIndex)
                    {
                        _strLastDDString = strExtItem.Substring(strExtItem.IndexOf(':') + 1);
                        ModData.Callback.Update(HandleUpdate, ParameterData.GetEnumItem(EnumIndex, _strLastDDString, false));
                        return;
                    }
                }
            }
        }

        private void UpdateData()
        {
            if (ParameterData != null)
            {
                if (ParameterData.IsEnumerationConditional())
                {
                    // An entry whose DD string is itself empty looks the same as none found, so
                    // the observation is started again.
                    if (_strLastDDString == "")
                    {
                        // this item is conditional, the DD String has to be read
                        StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList, _ciLabelRefHandle);
                    }
                    else
                    {
                        ModData.Callback.Update(HandleUpdate, ParameterData.GetEnumItem(EnumIndex, _strLastDDString, false));
                    }
                }
                else
                {
                    // this item is NOT conditional, the DD string is not needed
                    StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList);
                    // Cleared so that a later switch back to conditional restarts the observation
                    // rather than reusing an old DD string.
                    _strLastDDString = "";
                    ModData.Callback.Update(HandleUpdate, ParameterData.GetEnumItem(EnumIndex, _strLastDDString, false));
                }
            }
        }
    }
}
