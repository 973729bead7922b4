/*
 * Groups the validation rules of one named variable. The constructor builds a rule for each
 * recognized child element of the variable's XML node, and Validate runs those rules in document
 * order against a value. A failing rule may replace the value, and the replacement is what the
 * later rules see. When verbose, a message is raised through the DTM's error-message event.
 */
namespace FdtBase.Validation {
	using System.Runtime.InteropServices;
		using System.Collections;
	using GenericBase.BaseClasses;
	using GenericBase.FdtStateMachine;
	using GenericBase.Tracer;
	using GenericBase.DataBase;


		[ComVisibleAttribute(false)]
		internal  class ValidationParameter:General.BaseClass 
		{
			#region private attribs
			private string m_Name;
            private readonly ArrayList m_RuleList = new ArrayList();

	        private  CWBaseDTM m_Dtm;
	
			#endregion

			public ValidationParameter(CWTracer tracer,CWBaseDTM dtm,string name,System.Xml.XmlElement baseelement):base(tracer) {
				m_Dtm=dtm;
                m_Name=name;
                // SelectNodes("*") yields only element children. Unknown names are ignored, and a
                // kind may appear more than once, each occurrence adding its own rule.
                foreach (System.Xml.XmlElement subnode in baseelement.SelectNodes("*")) {
                    switch (subnode.Name) {
                        case "RANGE":
							m_RuleList.Add(new ValidationRuleRange(tracer,dtm,subnode));
                            break;
						case "LESSER":
							m_RuleList.Add(new ValidationRuleLesser(tracer,dtm,subnode));
                            break;
						case "GREATERSWITCH":
							m_RuleList.Add(new ValidationRuleGreaterSwitch(tracer,dtm,subnode));
                            break;
						case "LESSERSWITCH":
							m_RuleList.Add(new ValidationRuleLesserSwitch(tracer,dtm,subnode));
                            break;
						case "GREATER":
							m_RuleList.Add(new ValidationRuleGreater(tracer,dtm,subnode));
                            break;
						case "STRINGLIST":
							m_RuleList.Add(new ValidationRuleStringList(tracer,subnode));
							break;
                    }
                }
			}

			protected override  bool Dispose(bool disposing) {
                m_Dtm = null;
			    return true;
			}
			

			internal   bool Validate(ref object datavalue,bool verbose,ref bool valuechanged,Hashtable addvars) {
			    bool retval = true;
			    ValidationRule rule;
				object returnval=datavalue;
				string errormessage="";
				valuechanged = false;
				// Every rule runs even after one fails, and errormessage is overwritten each time,
				// so only the last failing rule that has a message id is reported.
				for (int i=0;i<m_RuleList.Count;i++) {
					rule = (ValidationRule)m_RuleList[i];
					if (!rule.Validate(ref returnval,addvars) ){
						retval = false;
						if (verbose && rule.MessageId!="") {
							errormessage=rule.GetMessage(m_Dtm,m_Name,datavalue,retval);
						}
						// Rules correct a value by assigning a new object, so a reference
						// comparison detects the correction. For example, a Greater rule turning 3
						// into 5 makes datavalue the new boxed 5 and sets valuechanged.
						if (returnval != datavalue) {
							datavalue =returnval;
							valuechanged=true;
						}
					}
				}
				if (errormessage!="") {
					m_Dtm.Events. OnErrorMessage(errormessage);
				}
				return retval;
			}
			

			#region public properties
			internal string Name{
				get{
                    return m_Name;
                }
			}
			
			#endregion
			
		}
}
