/*
 * Keeps a registry of CWGenericDataType objects keyed by integer id, with a second table mapping
 * each object's Name to that id. Both AddObject overloads write the id into the object, index it
 * under both keys and attach the change callback only when it is non-null. The indexer,
 * GetIdByName and Contains read these tables, and AddInformationPath attaches further callbacks to
 * stored objects.
 */
using System;
using System.Collections;


using GenericBase.BaseClasses;

namespace GenericBase.DataBase
{
    public class CWBaseDataSet
    {
        #region [Properties]
        internal Hashtable DataHashTable { get; }
        #endregion

        #region [Private_Variables]

        /// <summary>
        /// Maps each stored object's Name to its id, and Hashtable.Add throws on a duplicate or
        /// null name.
        /// </summary>
        private readonly Hashtable nameIndex;
        #endregion

        #region [Private_Variables]
            /// <summary>
            /// Only the auto-numbering AddObject advances this, so explicit ids leave it behind and
            /// that overload has to probe for a free slot.
            /// </summary>
            private int Index;     // Next Index when adding new Data
        #endregion

        #region [Constructors]
            public CWBaseDataSet()
            {
                DataHashTable = new Hashtable();
                nameIndex = new Hashtable();
            }
        #endregion

        #region [Public_Accessor]
            public CWGenericDataType this[int index]     
            {
                get 
                {
                    if(!DataHashTable.Contains(index))
                        return null;
                    else
                        return ((CWGenericDataType)DataHashTable[index]);
                }
            }

            #endregion 

        #region [Public_Methods]

        public int GetIdByName(string identifier)
        {
            var id = 0;
            
            if (nameIndex.Contains(identifier))
            {
                id = (int)nameIndex[identifier];
            }

            return id;
        }

            /// <summary>
            /// Returns true when the id was free; a taken id throws rather than returning false.
            /// </summary>
            public bool AddObject(int newId, CWGenericDataType data , ObjectChanged changeCallBack)
            {
                bool retVal = false;
                if(!DataHashTable.Contains(newId))
                {
                    data.SetID(newId);
                    DataHashTable.Add(newId , data);
                    nameIndex.Add(data.Name, newId);

                    if (changeCallBack != null)
                    {
                        data.AddDelegate(changeCallBack);
                    }

                    retVal = true;
                }
                else
                {
                    throw new Exception("ID [" + Convert.ToString(newId) + "] already exists in DataSet");
                }
                return retVal;
            }

            /// <summary>
            /// Pre-increments Index until no entry uses it. With Index at 0 and ids 1 and 2 already
            /// added explicitly, it tries 1, 2, then 3, and returns 3, which is also the object's
            /// new id.
            /// </summary>
            public int AddObject(CWGenericDataType data , ObjectChanged changeCallBack)
            {
                int newId = 0;
                
                do
                {
                    newId = ++Index;
                }
                while (DataHashTable.Contains(newId));

                data.SetID(newId);
                DataHashTable.Add(newId , data);
                nameIndex.Add(data.Name, newId);

                if (changeCallBack != null)
                {
                    data.AddDelegate(changeCallBack);
                }

                return Index;
            }

            /// <summary>
            /// Attaches calcValue to the source object so it fires on that object's changes.
            /// Returns false without attaching when the ids are equal or either one is missing.
            /// </summary>
            public bool AddInformationPath(int idSource , int idTarget, ObjectChanged calcValue)
            {
                bool success = false;

                if(idSource != idTarget)
                {
                    if(DataHashTable.Contains(idSource) && DataHashTable.Contains(idTarget))
                    {
                        CWGenericDataType data = (CWGenericDataType)DataHashTable[idSource];
                        CWGenericDataType target = (CWGenericDataType)DataHashTable[idTarget];

                        data.AddDelegate(calcValue);
                        success = true;
                    }
                }

                return success;
            }
           

            public bool Contains(int ID)
            {
                return DataHashTable.Contains(ID);
            }
        #endregion
    }
}
