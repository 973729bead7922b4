/*
 * Defines the per-parameter text lookups used by the observation classes: labels, tooltips,
 * identifier, help topic and enum item texts, some of them chosen by a DD string.
 */
namespace Module.GenericLabel
{
    public interface IParamData
    {
        bool IsLabelConditional();
        bool IsToolTipConditional();
        bool IsEnumerationConditional();
        void SetEnumerationConditional(bool isConditional);
        
        string GetIdentifier();
        string GetLabel(string strDDString);
        string GetToolTip(string strDDString);
        string GetHelpTopic();
        string GetEnumItem(long lID, string strDDString, bool bUseLegends);
        long[] GetEnumItemIndices();
    }
}
