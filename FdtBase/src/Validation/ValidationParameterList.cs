/*
 * Loads per-variable validation rules from an XML range file into a table keyed by variable id,
 * and validates values against them. The table is built once in the constructor. ValidateValue
 * looks up the variable's ValidationParameter and delegates to it, while a stored id and value
 * keep a nested call for the same variable and value from validating again.
 */
namespace FdtBase.Validation {
	using System.Runtime.InteropServices;
		using System;
		using System.Collections;
		using System.IO;
		using System.Xml;
	
	    using GenericBase.BaseClasses;
	using GenericBase.Tracer;
	using GenericBase.DataBase;
using GenericBase.FdtStateMachine;

		[ComVisibleAttribute(false)]
		public  class ValidationParameterList : General.BaseClass {

			private Hashtable m_RangeList;
			/// <summary>
			/// Hold the variable id and value being checked while a validation runs; the id is
			/// reset to -1 afterwards.
			/// </summary>
			private object m_ValidateVarValue;
			private int m_ValidateVarId=-1;
			public ValidationParameterList(CWTracer tracer,CWBaseDTM dtm,string rangefile) : base(tracer) 
			{

				LoadRangeList(rangefile,dtm);
			}
			protected override bool Dispose(bool disposing)
			{
				bool ret=false;
				if (disposing)
				{
					try
					{
						m_RangeList.Clear();
						ret=true;
					}
					catch {}
				}
				else
				{
					ret=true;
				}

				if (ret)
				{
					m_RangeList=null;
				}
				return ret;
			}
			/// <summary>
			/// Returns the value after any corrections and drops the pass or fail result.
			/// </summary>
			public   object ValidateValue(int varid,object datavalue, bool verbose, Hashtable addvars) {
				bool changed = false;
				ValidateValue(varid,ref datavalue,ref changed,verbose,addvars);
				return datavalue;
			}
			
			private   void LoadRangeList(string rangefile,CWBaseDTM dtm) {
				m_RangeList = new Hashtable();
				// A missing or unreadable file leaves the table empty, and every variable then
				// passes validation.
				if (File.Exists(rangefile)) {
					XmlDocument doc = new XmlDocument();
                    // Clearing the resolver stops the document from loading external DTDs or
                    // entities.
                    doc.XmlResolver = null;
				    try {
						doc.Load(rangefile);
					} catch (Exception e) {
						doc=null;
						Tracer.Exception(TRACE_MODULE.DTM1,e);
					}
					if (doc!=null) {
					    XmlElement variabletree = (XmlElement)doc.DocumentElement.SelectSingleNode("//VARIABLES");
                        if (variabletree!=null) {
                            foreach (XmlNode child in variabletree.ChildNodes) {
                                XmlElement node = child as XmlElement;
                                if (node!=null && node.Name=="VARIABLE" && node.HasAttribute("Name")) {
                                    string name = node.GetAttribute("Name");
                                    if (name!="") {
										int id = dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,name);
										// An id of zero or less means the name is not a known
										// offline variable. A later VARIABLE entry whose id is
										// already in the table is ignored, so the first entry
										// wins.
										if (id>0 && !m_RangeList.Contains(id)){
                                            m_RangeList.Add(id,new ValidationParameter(Tracer,dtm,name,node));
										}
                                    }
                               }
                            }
                        }                                  
					}
				}
			}
			
			public bool ValidateValue(int varid,ref object datavalue,ref bool datavaluechanged,bool verbose, Hashtable addvars ) 
			{
				bool returnval=true;
                // This matches the stored state while an earlier call for the same id and the very
                // same value object is still running, and such a nested call returns true without
                // validating.
                if (m_ValidateVarId!=varid || m_ValidateVarValue!=datavalue) {
                    m_ValidateVarId=varid;
                    m_ValidateVarValue =datavalue;
 				    if (m_RangeList.Contains(varid)) {
					    returnval =((ValidationParameter)m_RangeList[varid]).Validate(ref datavalue,verbose,ref datavaluechanged,addvars);
                    }
					m_ValidateVarId=-1;
                }
                return returnval;
            }
			

		}
}
