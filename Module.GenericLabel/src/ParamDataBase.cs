/*
 * Holds the data shared by the parameter text types: an identifier, an optional help topic, enum
 * items keyed by index in insertion order, and an optional fallback object. Subclasses decide how
 * labels, tooltips and enum items are stored. The base supplies an enum lookup that defers to
 * FallbackParamData for unknown indices, and an index list merged with the fallback's. The enum
 * collections are created on first access and dropped by OnRelease.
 */
using System;
using System.Collections;

namespace Module.GenericLabel
{
    public abstract class ParamDataBase : IParamData
    {
        private string _strHelpTopic = null;
        private ArrayList _alEnumList = null;
        /// <summary>
        /// This class's GetEnumItem reads the values as EnumData; ParamDataComplex stores a
        /// Hashtable per index instead and overrides that lookup.
        /// </summary>
        private Hashtable _htEnumItems = null;

        internal string ParamID { get; }

        internal Hashtable EnumItems
        {
            get 
            {
                if (_htEnumItems == null)
                {
                    _htEnumItems = new Hashtable();
                }
                return _htEnumItems; 
            }
        }

        internal ArrayList EnumList
        {
            get 
            {
                if (_alEnumList == null)
                {
                    _alEnumList = new ArrayList();
                }
                return _alEnumList;
            }
        }
        
        /// <summary>
        /// Consulted when this object has no entry; because each level asks its own fallback,
        /// lookups follow the whole chain.
        /// </summary>
        internal ParamDataBase FallbackParamData
        {
            get;
            set;
        }

        protected ParamDataBase(string strParamID)
        {
            ParamID = strParamID;
        }

        /// <summary>
        /// After this, the next EnumItems or EnumList access creates fresh empty collections.
        /// </summary>
        public virtual void OnRelease()
        {
            if (_htEnumItems != null)
            {
                _htEnumItems.Clear();
                _htEnumItems = null;
            }
            if (_alEnumList != null)
            {
                _alEnumList.Clear();
                _alEnumList = null;
            }
        }

        public abstract void AddLabel (string strLabel, string strDDString);
        public abstract void AddTooltip(string strLabel, string strDDString);
        public virtual string GetHelpTopic()
        {
            return (_strHelpTopic);
        }

        public virtual string GetIdentifier()
        {
            return (ParamID);
        }
        
        /// <summary>
        /// Own indices come in insertion order, while a result merged with a fallback list is
        /// de-duplicated and sorted. The result is null when no own list was ever created and the
        /// fallback is absent or returns null.
        /// </summary>
        public virtual long[] GetEnumItemIndices()
        {
            long[] alResult = null;
            if (_alEnumList != null)
            {
                alResult = new long[_alEnumList.Count];
                int i = 0;
                foreach (long lIndex in _alEnumList)
                { 
                    alResult[i] = lIndex; 
                    ++i;
                }
            }

            if (FallbackParamData != null)
            { 
                long[] arFallback = FallbackParamData.GetEnumItemIndices();
                alResult = MergeArrays(alResult, arFallback);
            }
            return (alResult); 
        }

        public abstract void AddEnumItem(long lID, string strEnumLabel, string strDDString, string strLegend);

        public virtual void AddHelpTopic(string strHelpTopic)
        { 
            _strHelpTopic = strHelpTopic;
        }
    
        public abstract bool IsLabelConditional();
        public abstract bool IsToolTipConditional();
        public abstract bool IsEnumerationConditional();
        public abstract void SetEnumerationConditional(bool isConditional);

        public abstract string GetLabel(string strDDString);
        public abstract string GetToolTip(string strDDString);
        public virtual string GetEnumItem(long lID, string strDDString, bool bUseLegends)
        {
            string strResult = "";
            // Reads the field rather than EnumItems, so a lookup does not create the table.
            if ((_htEnumItems != null) && (_htEnumItems.Contains(lID)))
            {
                EnumData pEnumData = _htEnumItems[lID] as EnumData;
                strResult = pEnumData.Label;
                if (bUseLegends && (pEnumData.Legend != null) && (pEnumData.Legend.Length > 0))
                {
                    // Example: legend "A" and label "Off" give "A Off" when bUseLegends is set.
                    strResult = pEnumData.Legend + " " + strResult;
                }
            }
            else if (FallbackParamData != null)
            {
                strResult = FallbackParamData.GetEnumItem(lID, strDDString, bUseLegends);
            }
            return (strResult);
        }

        private long[] MergeArrays(long[] arList1, long[] arList2)
        {
            long[] arResult;
            if (arList1 == null)
            {
                arResult = arList2;
            }
            else if (arList2 == null)
            {
                arResult = arList1;
            }
            else
            {
                // Example: {5, 1} and {1, 3} merge to {1, 3, 5}; when one side is null, the other
                // array is returned as it is, unsorted.
                ArrayList alResult = new ArrayList();
                foreach (long lIndex1 in arList1)
                { 
                    alResult.Add(lIndex1);
                }
                foreach (long lIndex2 in arList2)
                { 
                    if (!alResult.Contains(lIndex2))
                        alResult.Add(lIndex2);
                }
                alResult.Sort();
                arResult = new long[alResult.Count];
                int i = 0;
                foreach (long lIndex in alResult)
                { 
                    arResult[i] = lIndex; 
                    ++i;
                }
            }
            return(arResult);
        }
    }
}
