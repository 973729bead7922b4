/*
 * Accepts a value only if its text form exactly matches one of the Item strings listed in
 * ITEMENTRY children, and never changes a failing value.
 */
namespace FdtBase.Validation {
	using System.Runtime.InteropServices;
		using System.Collections;
		using System.Xml;
	using GenericBase.BaseClasses;
	using GenericBase.DataBase;
	using GenericBase.FdtStateMachine;
	using GenericBase.Tracer;


		[ComVisibleAttribute(false)]
		internal  class ValidationRuleStringList:ValidationRule
		{

		    ArrayList m_List=new ArrayList();
			readonly string m_MessageId="";

			public ValidationRuleStringList(CWTracer tracer,XmlElement baseelement):base(tracer)
			{
				if (baseelement.HasAttribute("Message")) {
					m_MessageId=baseelement.GetAttribute("Message");
				}
				foreach (XmlElement subnode in baseelement.ChildNodes ) {
					if (subnode.Name=="ITEMENTRY") {
					    // An ITEMENTRY without an Item attribute adds an empty string, so a value
					    // whose text is empty then passes.
					    string value = "";
					    if (subnode.HasAttribute("Item")) {
							value=subnode.GetAttribute("Item");
						}
						m_List.Add(value);
					}
				}
			}

			protected override bool Dispose(bool disposing) {
			    if (disposing)
			    {
			        m_List.Clear();
			    }
			    m_List = null;
				return true;
			}
			internal override bool Validate(ref object datavalue, Hashtable addvars) {
				bool retval=false;
			    for (int i=0;i<m_List.Count;i++)
			    {
			        // The comparison is an ordinal, case-sensitive string match, so 'On' does not
			        // match 'ON', and an empty list rejects every value.
			        if (datavalue.ToString() == (string) m_List[i])
			        {
			            retval = true;
			            break;
			        }
			    }
				return retval;
			}
            internal override  string MessageId {
                get {
                    return m_MessageId;
                }
            }


			internal override string GetMessage(CWBaseDTM dtm,string variablename, object oldvalue, object newvalue) {
				string message="";
				if (m_MessageId!="") {
					// The message gets only the old value and the label of the variable name.
					message= General.ToolFunctions.GetLabel(dtm.Resource,"GLOBAL",m_MessageId,m_MessageId,oldvalue.ToString()+"|"+General.ToolFunctions.GetLabel(dtm.Resource,variablename),false);
				}
				return message;
			}
		}
}
