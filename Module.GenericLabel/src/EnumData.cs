/*
 * Immutable value for one enumeration entry, holding its numeric ID, label text, DDSTRING and
 * LEGEND values, all set only by the constructor.
 */
namespace Module.GenericLabel
{
    public class EnumData
    {
        public long ID { get; private set; }
        public string Label { get; private set; }
        public string DDString { get; private set; }
        public string Legend { get; private set; }

        public EnumData(long lID, string strLabel, string strDDString, string strLegend)
        {
            ID = lID;
            Label = strLabel;
            DDString = strDDString;
            Legend = strLegend;
        }
    }
}
