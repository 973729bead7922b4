/*
 * Reports a help-file anchor for a parameter through the module callback. It reads two settings
 * from the "__LABEL_MODULE_PARAMETERS" scope in the current language. The label of the anchors
 * setting picks what is sent: nothing, the parameter identifier, or its help topic. A language
 * change reloads the settings before the anchor is recomputed.
 */
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataHelpTopic : ObservationDataBase
    {
        private const string _cstrAnchorsNo        = "NO";
        private const string _cstrAnchorsEqToID    = "EQTOID";
        private const string _cstrAnchorsEqToHelpTopic = "EQTOHELPTOPIC";
        private IParamData _AnchorParamData = null;
        private IParamData _FRefParamData   = null;
        
        public ObservationDataHelpTopic(string bstrLanguageId, string bstrScope, string bstrParameter,
            string strCurrentLanguage, enumSDKAccessType enAccessType, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {
        }

        //  methods
        protected override void OnInitialized()  
        {
            // Loaded before UpdateData runs, because UpdateData reads _AnchorParamData.
            _AnchorParamData = GetParamData(this.LanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_ANCHORS");
            _FRefParamData = GetParamData(this.LanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_FREF");
            UpdateData();
        }

        internal override void OnLanguageChange(string strNewLangId)
        {
            // The base handler runs before the settings are re-read with this.LanguageId.
            base.OnLanguageChange(strNewLangId);
            _AnchorParamData = GetParamData(this.LanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_ANCHORS");
            _FRefParamData = GetParamData(this.LanguageId, "__LABEL_MODULE_PARAMETERS", "__LABEL_MODULE_PARAM_HELPFILE_FREF");
            UpdateData();
        }

        private void UpdateData()
        {
            if (ParameterData != null)
            {
                string strResult = "";
                // The anchors label is read with a null DD string. Matching is exact and
                // case-sensitive, and a value matching none of the three constants leaves the
                // result empty, the same as "NO".
                switch (_AnchorParamData.GetLabel(null))
                {
                    case _cstrAnchorsNo:
                        strResult = "";
                        break;
                    case _cstrAnchorsEqToID:
                        strResult = this.ParameterData.GetIdentifier();
                        break;
                    case _cstrAnchorsEqToHelpTopic:
                        strResult = this.ParameterData.GetHelpTopic();
                        break;
                }
                ModData.Callback.Update(HandleUpdate, strResult);
            }
        }
    }
}
