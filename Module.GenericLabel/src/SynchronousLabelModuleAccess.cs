/*
 * Answers direct requests for the label, tooltip and enum item texts of a parameter, using the
 * main module's DianavLoc provider and current language. Each lookup retries with "en" when
 * nothing is found in the current language. It returns null when no data is found or the provider
 * is absent. Texts are read with an empty DD string, so DD-string variants are reached only
 * through the empty key or a single entry. Menu requests always return null.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class SynchronousLabelModuleAccess : ISDKResource
    {
        private const string _cstrEmptyString = "";
        private readonly LabelModuleBase _LabelModuleMain;
        

        // constructor
        public SynchronousLabelModuleAccess(LabelModuleBase pMainObject)
        {
            _LabelModuleMain = pMainObject;
        }

        public string GetLabelResource(int hModuleHandle, string bstrScope, string bstrParameter)
        {
            string strResult = null;
            if (_LabelModuleMain != null && _LabelModuleMain.DianavLoc != null)
            {
                IParamData pParamData = _LabelModuleMain.DianavLoc.GetParameterData( _LabelModuleMain.CurrentLanguage, bstrScope, bstrParameter);
                // No retry happens when the current language is already "en"; each lookup below
                // follows the same pattern.
                if (pParamData == null && _LabelModuleMain.CurrentLanguage != "en")
                { 
                    pParamData = _LabelModuleMain.DianavLoc.GetParameterData( "en", bstrScope, bstrParameter);
                }
                if (pParamData != null)
                {
                    // GetLabel can itself return null, and that null is returned as it is.
                    strResult = pParamData.GetLabel(_cstrEmptyString);
                }
            }
            return (strResult);
        }

        public string GetTooltipResource(int hModuleHandle, string bstrScope, string bstrParameter)
        {
            string strResult = null;
            if (_LabelModuleMain != null && _LabelModuleMain.DianavLoc != null)
            {
                IParamData pParamData = _LabelModuleMain.DianavLoc.GetParameterData( _LabelModuleMain.CurrentLanguage, bstrScope, bstrParameter);
                if (pParamData == null && _LabelModuleMain.CurrentLanguage != "en")
                { 
                    pParamData = _LabelModuleMain.DianavLoc.GetParameterData( "en", bstrScope, bstrParameter);
                }
                if (pParamData != null)
                {
                    strResult = pParamData.GetToolTip(_cstrEmptyString);
                }
            }
            return (strResult);
        }

        public string GetEnumItemResource(int hModuleHandle, string bstrScope, string bstrParameter, int iIndex)
        {
            string strResult = null;
            if (_LabelModuleMain != null && _LabelModuleMain.DianavLoc != null)
            {
                IParamData pParamData = _LabelModuleMain.DianavLoc.GetParameterData( _LabelModuleMain.CurrentLanguage, bstrScope, bstrParameter);
                if (pParamData == null && _LabelModuleMain.CurrentLanguage != "en")
                {
                    pParamData = _LabelModuleMain.DianavLoc.GetParameterData("en", bstrScope, bstrParameter);
                }
                if (pParamData != null)
                {
                    // The int index is reinterpreted as unsigned before widening, so -1 becomes
                    // 4294967295 rather than -1.
                    strResult = pParamData.GetEnumItem(Convert.ToInt64((uint)iIndex), "", false);
                }
            }
            return (strResult);
        }

        public object GetMenuElements(int hModuleHandle, string bstrScope, string bstrMenuName)
        {
            return null;
        }

        public object GetRootMenus(int hModuleHandle, string bstrScope)
        {
            return null;
        }
    }
}
