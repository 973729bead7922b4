/*
 * Stores parameter texts that can vary with a DD string. Labels and tooltips sit in tables keyed
 * by DD string, and each enum index maps to its own table of EnumData keyed by DD string; the
 * first text added for a key is kept. Lookups try the exact DD string, then the empty-string key,
 * then (for a non-conditional label or tooltip) its single entry, and finally the fallback object.
 * The second constructor turns a ParamDataSimple into this form, placing its texts under the empty
 * key.
 */
using System;
using System.Collections;

namespace Module.GenericLabel
{
    public class ParamDataComplex : ParamDataBase
    {
        private Hashtable _htLabels;
        private Hashtable _htTooltips;
        private bool _bIsEnumerationConditional = false;

        public ParamDataComplex(string strParamID) : base (strParamID)
        {
            _htLabels = new Hashtable();
            _htTooltips = new Hashtable();
        }

        /// <summary>
        /// Enum items are copied in the simple object's insertion order, together with the DD
        /// strings stored in their EnumData.
        /// </summary>
        public ParamDataComplex(ParamDataSimple pSimpleParam) : this (pSimpleParam.ParamID)
        {
            if (pSimpleParam.Label != null)
            {
                _htLabels.Add(string.Empty, pSimpleParam.Label);
            }

            if (pSimpleParam.Tooltip != null)
            {
                _htTooltips.Add(string.Empty, pSimpleParam.Tooltip);
            }

            if ((pSimpleParam.EnumList != null) && (pSimpleParam.EnumList.Count > 0))
            {
                foreach (long lEnumID in pSimpleParam.EnumList)
                {
                    if (pSimpleParam.EnumItems.Contains(lEnumID))
                    {
                        EnumData pData = pSimpleParam.EnumItems[lEnumID] as EnumData;
                        AddEnumItem(lEnumID, pData.Label, pData.DDString, pData.Legend);
                    }
                }
            }
        }

        public override void OnRelease()
        {
            _htLabels.Clear();
            _htLabels = null;

            _htTooltips.Clear();
            _htTooltips = null;
        }

        public override void AddLabel(string strLabel, string strDDString)
        {
            // A duplicate DD string keeps the first text, and a null DD string makes Hashtable
            // throw.
            if (_htLabels.Contains(strDDString) == false)
            {
                _htLabels.Add(strDDString, strLabel);
            }
        }

        public override void AddTooltip(string strToolTip, string strDDString)
        {
            if(_htTooltips.Contains(strDDString) == false)
            {
                _htTooltips.Add(strDDString, strToolTip);
            }
        }

        public override void AddEnumItem(long lID, string strEnumLabel, string strDDString, string strLegend)
        {
            Hashtable htEnumItemList;

            // A second item for an existing index marks the whole enumeration conditional, even
            // when its DD string matches the first one and it is not added.
            if (this.EnumItems.Contains(lID))
            {
                htEnumItemList = EnumItems[lID] as Hashtable;
                _bIsEnumerationConditional = true;
            }
            else
            {
                htEnumItemList = new Hashtable();
                EnumList.Add(lID);
                this.EnumItems.Add(lID, htEnumItemList);
            }

            if (htEnumItemList.Contains(strDDString) == false)
            {
                htEnumItemList.Add(strDDString, new EnumData(lID, strEnumLabel, strDDString, strLegend));
            }
        }

        /// <summary>
        /// Conditional means more than one DD string variant; a single entry, whatever its key,
        /// serves every DD string.
        /// </summary>
        public override bool IsLabelConditional()
        {
            return (_htLabels.Count > 1);
        }

        public override bool IsToolTipConditional()
        {
            return (_htTooltips.Count > 1);
        }

        public override bool IsEnumerationConditional()
        {
            return (_bIsEnumerationConditional);
        }

        public override void SetEnumerationConditional(bool isConditional)
        {
            _bIsEnumerationConditional = isConditional;
        }

        public override string GetLabel(string strDDString)
        {
            string strResult = null;
            // Example: with {"":"Speed", "X":"Speed X"}, "X" gives "Speed X" and "Y" gives
            // "Speed"; a table holding only {"X":"Speed X"} gives "Speed X" for any DD string
            // through the single-entry branch.
            if (_htLabels.Contains(strDDString))
            {
                strResult = _htLabels[strDDString] as string;
            }
            else if (_htLabels.Contains(string.Empty))
            {
                strResult = _htLabels[string.Empty] as string;
            }
            else if (IsLabelConditional() == false)
            {
                foreach (DictionaryEntry pEntry in _htLabels)
                {
                    strResult = pEntry.Value as string;
                    break;
                }
            }
            // Null signals not found, so the fallback is asked only when no branch matched or the
            // stored text is null.
            if ((strResult == null) && (this.FallbackParamData != null))
            {
                strResult = this.FallbackParamData.GetLabel(strDDString);
            }
            return (strResult);
         }

        public override string GetToolTip(string strDDString)
        {
            string strResult = null;
            if (_htTooltips.Contains(strDDString))
            {
                strResult = _htTooltips[strDDString] as string;
            }
            else if (_htTooltips.Contains(string.Empty))
            {
                strResult = _htTooltips[string.Empty] as string;
            }
            else if (IsToolTipConditional() == false)
            {
                foreach (DictionaryEntry pEntry in _htTooltips)
                {
                    strResult = pEntry.Value as string;
                    break;
                }
            }
            if ((strResult == null) && (this.FallbackParamData != null))
            {
                strResult = this.FallbackParamData.GetToolTip(strDDString);
            }
            return (strResult);
        }

        public override string GetEnumItem(long lID, string strDDString, bool bUseLegends)
        {
            string strResult = string.Empty;
            // Unlike the base lookup, an index known here whose table has neither the DD string
            // nor the empty key yields an empty string without asking the fallback.
            if ((this.EnumItems != null) && (this.EnumItems.Contains(lID)))
            {
                Hashtable htEnumItemList = this.EnumItems[lID] as Hashtable;
                EnumData pEnumData = null;
                if (htEnumItemList.Contains(strDDString))
                {
                    pEnumData = htEnumItemList[strDDString] as EnumData;
                }
                else if (htEnumItemList.Contains(string.Empty))
                {
                    pEnumData =  htEnumItemList[string.Empty] as EnumData;
                }

                if (pEnumData != null)
                {
                    strResult = pEnumData.Label;
                    if (bUseLegends && (pEnumData.Legend != null) && (pEnumData.Legend.Length>0))
                    {
                        strResult = pEnumData.Legend + " " + strResult;
                    }
                }
            }
            else if (FallbackParamData != null)
            {
                strResult = FallbackParamData.GetEnumItem( lID, strDDString, bUseLegends);
            }
            return (strResult);
        }
    }
}
