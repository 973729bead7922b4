/*
 * Tracks a parameter's current enum value and reports the text of that enum item through the
 * module callback. Initialization starts observing the variable value. When the parameter's
 * enumeration is conditional, it also observes the extended valid-enum list, whose entries pair an
 * index with a DD string. Each value or list notification is stored, and once enough is known, the
 * entry for the current index supplies the DD string passed to GetEnumItem. Language and parameter
 * data changes re-run the same decision, so the text is rebuilt from the latest stored value.
 */
using System;
using SDKTYPELIBLib;

namespace Module.GenericLabel
{
    public class ObservationDataCurrentEnumItem : ObservationDataBase
    {
        private const int _ciValueHandle = 0;
        private const int _ciLabelRefHandle = 1;
        /// <summary>
        /// Last observed value, boxed as a long; it stays null until the first value notification,
        /// and UpdateData sends nothing while it is null.
        /// </summary>
        private object _lLastIndex;
        /// <summary>
        /// Last extended valid-enum list with entries shaped "index:DDString"; null when none has
        /// arrived or when the enumeration is not conditional.
        /// </summary>
        private Array _arLastValidItems;
        private readonly bool _bUseLegends = false;

        public ObservationDataCurrentEnumItem(string bstrLanguageId, string bstrScope, string bstrParameter,
            string strCurrentLanguage, enumSDKAccessType enAccessType, bool bUseLegends, int lInHandle, int lOutHandle)
            : base(bstrLanguageId, bstrScope, bstrParameter, strCurrentLanguage, enAccessType, lInHandle, lOutHandle)
        {
            _bUseLegends = bUseLegends;
        }

        // methods
        protected override void OnInitialized()
        {
            // first start reading of the current enum index
            StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_Value, _ciValueHandle);
            // Runs after the value observation starts so that a conditional parameter also begins
            // observing the extended list.
            UpdateData();
        }

        protected override void OnRelease()
        {
            StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_Value);
        }

        protected override void OnParamDataChange(IParamData pParamData)
        {
            UpdateData();
        }

        internal override void OnLanguageChange(string strNewLangId)
        {
            UpdateData();
        }

        public override void Update(int hObserver, object varNewValue)
        {
            if (hObserver == _ciValueHandle)
            {
                _lLastIndex = Convert.ToInt64(varNewValue);
                // For a conditional enumeration, the text is held back until the valid list has
                // arrived, because without it no DD string can be picked.
                if (ParameterData != null && (!ParameterData.IsEnumerationConditional() || _arLastValidItems != null))
                {
                    ModData.Callback.Update(HandleUpdate, GetUpdateString());
                }
            }
            else if (hObserver == _ciLabelRefHandle)
            {
                // A non-array payload is stored as null, and GetUpdateString then uses an empty DD
                // string; if no value has arrived yet, GetUpdateString returns null and that null
                // is sent.
                _arLastValidItems = varNewValue as Array;
                if (ParameterData != null)
                {
                    ModData.Callback.Update(HandleUpdate, GetUpdateString());
                }
            }
        }

        private void UpdateData()
        {
            if (ParameterData != null)
            {
                if (ParameterData.IsEnumerationConditional())
                {
                    if (_arLastValidItems == null)
                    {
                        // this item is conditional, the DD String has to be read
                        StartObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList, _ciLabelRefHandle);
                    }
                    else if (_lLastIndex != null)
                    {
                        // if the DD strings are already available, we do not wait for them for conditional parameters
                        ModData.Callback.Update(HandleUpdate, GetUpdateString());
                    }
                }
                else
                {
                    // this item is NOT conditional, the DD string is not needed
                    StopObservation(enumSDKStdAttributeObserver.cnSDK_Std_Variable_ValidEnums_ExtList);
                    // Dropping the cached list means that if the parameter becomes conditional
                    // again, UpdateData sees null and restarts the list observation.
                    _arLastValidItems = null;
                    if (_lLastIndex != null)
                    {
                        ModData.Callback.Update(HandleUpdate, GetUpdateString());
                    }
                }
            }
        }

        private string GetUpdateString()
        {
            string strResult = null;
            string strItemDDString = "";

            // the DD String defines if an Item is valid. The DD String is only necessary for some special modules.
            if (_lLastIndex != null)
            {
                // Any parse or lookup failure, such as an entry without ':', a non-numeric index
                // or a non-string entry, is swallowed and leaves the result null.
                try
                {
                    if (_arLastValidItems != null)
                        foreach (string strExtItem in _arLastValidItems)
                        {
                            // Example: entry "3:ABC" with current value 3 matches, and "ABC"
                            // becomes the DD string; with no match, the DD string stays empty.
                            if (Convert.ToInt64(strExtItem.Substring(0, strExtItem.IndexOf(':')))
                                == Convert.ToInt64(_lLastIndex)) // find the given index 
                            {
                                strItemDDString = strExtItem.Substring(strExtItem.IndexOf(':') + 1);
                                break;
                            }
                        }

                    strResult = ParameterData.GetEnumItem(Convert.ToInt64(_lLastIndex), strItemDDString, _bUseLegends);
                }
                catch
                {
                }
            }

            return (strResult);
        }
    }
}
