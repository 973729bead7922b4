/*
 * Reports a parameter's label through the module callback. If the label is conditional, the
 * variable's label reference string is observed and each received value serves as the DD string
 * that selects the label. Otherwise the observation is stopped and the label is looked up with an
 * empty DD string.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{

    public class ObservationDataLabel : ObservationDataBase
    {
        private const int _ciLabelRefHandle = 0;
        /// <summary>
        /// Null means no reference string has been received yet; a received empty string counts as
        /// received.
        /// </summary>
        private string _strLastDDString;

        public ObservationDataLabel(string bstrLanguageId, string bstrScope, string bstrParameter, 
            string strCurrentLanguage, enumSDKAccessType enAccessType, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {
        }

        // methods
        protected override void OnParamDataChange(IParamData pParamData)
        {
            UpdateData();
        }

        protected override void OnInitialized()
        {
            UpdateData();
        }

        private void UpdateData()
        {
            if (ParameterData != null)
            {
                if (ParameterData.IsLabelConditional())
                {
                    if (_strLastDDString == null)
                    {
                        // this item is conditional, the DD String has to be read
                        StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_LabelRefStr, _ciLabelRefHandle);
                    }
                    else
                    {
                        ModData.Callback.Update(HandleUpdate, ParameterData.GetLabel(_strLastDDString));
                    }
                }
                else
                {
                    // this item is NOT conditional, the DD string is not needed
                    StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_LabelRefStr);
                    // Reset so that a return to conditional restarts the observation instead of
                    // reusing an old reference.
                    _strLastDDString = null;
                    ModData.Callback.Update(HandleUpdate, ParameterData.GetLabel(""));
                }
            }
        }

        public override void Update(int hObserver, object varNewValue)
        {
            // The cast throws if the payload is not a string; a null payload puts the object back
            // in the not-received state, so the next UpdateData restarts the observation.
            _strLastDDString = (string)varNewValue;
            ModData.Callback.Update(HandleUpdate, ParameterData.GetLabel(_strLastDDString));
        }
    }
}
