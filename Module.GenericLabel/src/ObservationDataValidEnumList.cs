/*
 * Reports the currently valid enum items of a parameter as "index=text" pairs joined by '|'.
 * Initialization prefers the extended valid-enum list, whose entries carry a DD string per index,
 * and falls back to the plain valid-enum list if that observation cannot be started.
 * _UseExtValidEnumItemsFlag records which list is active, so release stops the same one and the
 * string builder parses entries the right way. Texts get legend prefixes when requested, and a
 * language change rebuilds the string from the cached list.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataValidEnumList : ObservationDataBase
    {
        private const int _ciLabelRefHandle = 0;
        private Array _arExtEnumItems;
        /// <summary>
        /// True for the extended list of "index:DDString" strings, false for the plain list of
        /// integer indices.
        /// </summary>
        private bool _UseExtValidEnumItemsFlag;
        private readonly bool _bUseLegends = false;

        public ObservationDataValidEnumList(string bstrLanguageId, string bstrScope, string bstrParameter, 
            string strCurrentLanguage, enumSDKAccessType enAccessType, bool bUseLegends, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {
            _bUseLegends = bUseLegends;
        }

        // methods
        protected override void OnInitialized()
        {
            // first start reading of the extended valid enum items
            _UseExtValidEnumItemsFlag = true;
            if (StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList, _ciLabelRefHandle) == false)
            {
                // fall back on valid enum items
                _UseExtValidEnumItemsFlag = false;
                // Both lists use the same handle, so Update cannot tell them apart and relies on
                // the flag.
                StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums, _ciLabelRefHandle);
            }
        }

        protected override void OnRelease()
        {
            if (_UseExtValidEnumItemsFlag == false)
            {
                StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums);
            }
            else
            {
                StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList);
            }
        }

        internal override void OnLanguageChange(string strNewLangId)
        {
            base.OnLanguageChange(strNewLangId);

            // Nothing is sent until a list has arrived.
            if (ParameterData != null && _arExtEnumItems != null)
            {
                ModData.Callback.Update(HandleUpdate, GetUpdateString());
            }
        }

        public override void Update(int hObserver, object varNewValue)
        {
            // A non-array payload is stored as null and produces an empty string.
            _arExtEnumItems = varNewValue as Array;
            if (ParameterData != null)
            {
                ModData.Callback.Update(HandleUpdate, GetUpdateString());
            }
        }

        private string GetUpdateString()
        {
            string strResult = "";
            if (_arExtEnumItems != null)
            {
                if (_UseExtValidEnumItemsFlag)
                {
                    foreach (string strExtItem in _arExtEnumItems)
                    {
                        long lEnumIndex = Convert.ToInt64(strExtItem.Substring(0, strExtItem.IndexOf(':')));
                        string strItemDDString = strExtItem.Substring(strExtItem.IndexOf(':') + 1);

                        if (strResult.Length > 0) { strResult += "|"; } // delimiter
                        strResult += lEnumIndex.ToString() 
                            + "=" + ParameterData.GetEnumItem(lEnumIndex, strItemDDString, _bUseLegends);
                    }
                }
                else
                {
                    // Here the entries are unboxed as int, and each is looked up with an empty DD
                    // string.
                    foreach (int lEnumIndex in _arExtEnumItems)
                    {
                        if (strResult.Length > 0) { strResult += "|"; } // delimiter
                        strResult += lEnumIndex.ToString() + "=" + ParameterData.GetEnumItem(lEnumIndex, "", _bUseLegends);
                    }
                }
            }
            return (strResult);
        }
    }
}
