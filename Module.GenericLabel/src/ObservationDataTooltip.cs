/*
 * Reports a parameter's tooltip through the module callback, following the same steps as
 * ObservationDataLabel. A conditional tooltip observes the variable's label reference string and
 * uses each value as the DD string. A non-conditional one stops that observation and is looked up
 * with an empty DD string.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataTooltip : ObservationDataBase
    {
        private const int _ciLabelRefHandle = 0;
        /// <summary>
        /// Empty means not yet received, so a received empty reference string also makes UpdateData
        /// start observing again instead of reporting.
        /// </summary>
        private string _strLastDDString = "";

        public ObservationDataTooltip(string bstrLanguageId, string bstrScope, string bstrParameter, 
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
                if (ParameterData.IsToolTipConditional())
                {
                    if (_strLastDDString == "")
                    {
                        // this item is conditional, the DD String has to be read
                        StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_LabelRefStr, _ciLabelRefHandle);
                    }
                    else
                    {
                        ModData.Callback.Update(HandleUpdate, ParameterData.GetToolTip(_strLastDDString));
                    }
                }
                else
                {
                    // this item is NOT conditional, the DD string is not needed
                    StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_LabelRefStr);
                    // Reset so that a return to conditional restarts the observation.
                    _strLastDDString = "";
                    ModData.Callback.Update(HandleUpdate, ParameterData.GetToolTip(_strLastDDString));
                }
            }
        }

        public override void Update(int hObserver, object varNewValue)
        {
            // The cast throws if the payload is not a string.
            _strLastDDString = (string)varNewValue;
            ModData.Callback.Update(HandleUpdate, ParameterData.GetToolTip(_strLastDDString));
        }
    }
}
