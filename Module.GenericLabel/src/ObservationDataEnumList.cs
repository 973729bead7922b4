/*
 * Reports all enum items of a parameter as one string of "index=text" pairs joined by '|'. For a
 * non-conditional enumeration, the indices come from ParameterData.GetEnumItemIndices and each
 * text is looked up with an empty DD string. For a conditional one, it observes the extended
 * valid-enum list and builds the pairs from its "index:DDString" entries, so only listed items
 * appear and each uses its own DD string. Parameter data changes rebuild the string.
 */
using System;

namespace Module.GenericLabel
{
    public class ObservationDataEnumList : ObservationDataBase
    {
        private const int _ciLabelRefHandle = 0;
        /// <summary>
        /// Latest extended list; null means the parameter-wide index list is used instead.
        /// </summary>
        private Array _arExtEnumItems;

        public ObservationDataEnumList(string bstrLanguageId, string bstrScope, string bstrParameter,
            string strCurrentLanguage, SDKTYPELIBLib.enumSDKAccessType enAccessType, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {
        }

        //methods
        protected override void OnParamDataChange(IParamData pParamData)
        {
            UpdateData();
        }

        protected override void OnInitialized()
        {
            UpdateData();
        }

        protected override void OnRelease()
        {
        }

        private void UpdateData()
        {
            if (ParameterData != null)
            {
                if (ParameterData.IsEnumerationConditional())
                {
                    if (_arExtEnumItems == null)
                    {
                        // this item is conditional, the DD String has to be read
                        StartObservation(SDKTYPELIBLib.enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList, _ciLabelRefHandle);
                    }
                    else
                    {
                        ModData.Callback.Update(HandleUpdate, GetUpdateString());
                    }
                }
                else
                {
                    // this item is NOT conditional, the DD string is not needed
                    StopObservation(SDKTYPELIBLib.enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList);
                    // Reset so that GetUpdateString takes the index-list branch and a later
                    // conditional state restarts the observation.
                    _arExtEnumItems = null;
                    ModData.Callback.Update(HandleUpdate, GetUpdateString());
                }
            }
        }

        public override void Update(int hObserver, object varNewValue)
        {
            // the DD String defines if an Item is valid. The DD String is only necessary for some special modules.
            _arExtEnumItems = varNewValue as Array;
            // Every notification rebuilds the string; a non-array payload becomes null and so
            // falls back to the index list.
            ModData.Callback.Update(HandleUpdate, GetUpdateString());
        }

        private string GetUpdateString()
        {
            string strResult = "";
            if (_arExtEnumItems == null)
            {
                long[] arEnumItemIndices = ParameterData.GetEnumItemIndices();
                // GetEnumItemIndices can return null when there are neither own items nor a
                // fallback list, and the result is then an empty string.
                if (arEnumItemIndices != null)
                    foreach (long lEnumIndex in arEnumItemIndices)
                    {
                        if (strResult.Length > 0) { strResult += "|"; } // delimiter
                        strResult += lEnumIndex.ToString() + "=" + ParameterData.GetEnumItem(lEnumIndex, "", false);
                    }
            }
            else
            {
                foreach (string strExtItem in _arExtEnumItems)
                {
                    // Example: entries "1:A" and "2:B" give "1=" plus the text of 1 for A, then
                    // "|2=" plus the text of 2 for B. An entry without ':' throws, and nothing
                    // here catches it.
                    long lEnumIndex = Convert.ToInt64(strExtItem.Substring(0, strExtItem.IndexOf(':')));
                    string strItemDDString = strExtItem.Substring(strExtItem.IndexOf(':') + 1);

                    if (strResult.Length > 0) { strResult += "|"; } // delimiter
                    strResult += lEnumIndex.ToString() + "=" + ParameterData.GetEnumItem(lEnumIndex, strItemDDString, false);
                }
            }
            return (strResult);
        }
    }
}
