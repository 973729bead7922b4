/*
 * Stores one label, one tooltip and one EnumData per enum index, with the first value added for
 * each kept. Label and tooltip lookups defer to FallbackParamData only when nothing was stored,
 * and the conditional checks do the same. The enumeration is never conditional here, and
 * SetEnumerationConditional has no effect.
 */
using System;

namespace Module.GenericLabel
{
    public class ParamDataSimple : ParamDataBase 
    {
        public string Label { get; private set; } = null;

        public string Tooltip { get; private set; } = null;

        public ParamDataSimple(string strParamID) : base (strParamID)
        { 
        }

        public override void AddLabel(string strLabel, string strDDString)
        {
            if (Label == null)
            {
                Label = strLabel;
            }
        }

        public override void AddTooltip(string strToolTip, string strDDString)
        {
            if (Tooltip == null)
            {
                Tooltip = strToolTip;
            }
        }

        public override void AddEnumItem(long lID, string strEnumLabel, string strDDString, string strLegend)
        {
            if (EnumItems.Contains(lID) == false)
            {
                EnumList.Add(lID);
                // The DD string is kept in EnumData, which lets the ParamDataComplex copy
                // constructor carry it over.
                EnumItems.Add(lID, new EnumData(lID, strEnumLabel, strDDString, strLegend));
            }
        }

        public override bool IsLabelConditional()
        {
            bool bResult = false;
            // With a label of its own, the result is false, because that one label serves every DD
            // string.
            if (Label == null && FallbackParamData != null)
            {
                bResult = FallbackParamData.IsLabelConditional();
            }
            return (bResult);
        }

        public override bool IsToolTipConditional()
        {
            bool bResult = false;
            if (Tooltip == null && FallbackParamData != null)
            {
                bResult = FallbackParamData.IsToolTipConditional();
            }
            return (bResult);
        }

        // methods
        public override bool IsEnumerationConditional()
        {
            return (false);
        }

        public override void SetEnumerationConditional(bool isConditional)
        { 
        }

        /// <summary>
        /// strDDString is used only when the lookup is passed on to the fallback.
        /// </summary>
        public override string GetLabel(string strDDString)
        {
            string strResult = Label;
            if (strResult == null && FallbackParamData != null)
            {
                strResult = FallbackParamData.GetLabel(strDDString);
            }
            return (strResult);
        }

        public override string GetToolTip(string strDDString)
        {
            string strResult = Tooltip;
            if (strResult == null && FallbackParamData != null)
            {
                strResult = FallbackParamData.GetToolTip(strDDString);
            }
            return (strResult);
        }
    }
}
