/*
 * Checks that a value is at most another variable's value minus an optional difference variable,
 * but only while a switch variable equals SwitchValue. A failing value is left unchanged. The
 * three variables are resolved by name once at construction. At each check, their values come from
 * addvars when it holds their name, otherwise from the objects.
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
		internal  class ValidationRuleLesserSwitch:ValidationRule
		{
			
            private CWGenericDataType m_ValidationObject;
            private CWGenericDataType m_ValidationDiffObject;
            private CWGenericDataType m_SwitchObject;
	  
            /// <summary>
            /// Defaults to 0, so a SwitchName without SwitchValue keeps the rule active only while
            /// the switch reads 0.
            /// </summary>
            int m_SwitchValue=0;
			string m_MessageId="";

			public ValidationRuleLesserSwitch(CWTracer tracer,CWBaseDTM dtm,XmlElement baseelement):base(tracer)
			{
				if (baseelement.HasAttribute("SwitchValue")) {
					m_SwitchValue=General.ToolFunctions.ToInt(baseelement.GetAttribute("SwitchValue"));
				}
				if (baseelement.HasAttribute("Message")) {
					m_MessageId=baseelement.GetAttribute("Message");
				}
				// An unresolved SwitchName leaves the switch null, which keeps the rule active for
				// every value.
				if (baseelement.HasAttribute("SwitchName")) {
					string switchname=baseelement.GetAttribute("SwitchName");
					int switchid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,switchname);
					if (switchid>0) {
						m_SwitchObject=dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,switchid);
					}
				}
				if (baseelement.HasAttribute("ValidationName")) {
					string validationname=baseelement.GetAttribute("ValidationName");
					int validationid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,validationname);
					if (validationid>0) {
						m_ValidationObject=dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,validationid);
					}
					
				}
				if (baseelement.HasAttribute("ValidationNameDiff")) {
					string validationdiffname=baseelement.GetAttribute("ValidationNameDiff");
					int validationdiffid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,validationdiffname);
					if (validationdiffid>0) {
						m_ValidationDiffObject=dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,validationdiffid);
					}
					
				}
			}

			protected override bool Dispose(bool disposing) {
			    m_ValidationObject = null;
                m_ValidationDiffObject = null;
                m_SwitchObject = null;
				return true;
			}
			internal override bool Validate(ref object datavalue, Hashtable addvars) {
				bool retval=false;
                if (m_SwitchObject!=null) {
                    // A reading other than SwitchValue makes the rule pass without a check. For
                    // example, SwitchValue 2 with a switch read as 1 from addvars passes any
                    // value.
                    int i=addvars!=null && addvars.ContainsKey(m_SwitchObject.Name)?General.ToolFunctions.ToInt(addvars[m_SwitchObject.Name]):m_SwitchObject.Int ;
                    if (i!=m_SwitchValue)
                    {
						retval=true;
                    }
                }
                if (!retval) {
                    if (m_ValidationObject != null) {
                        float value=General.ToolFunctions.ToFloat(datavalue);
                        float val=addvars!=null && addvars.ContainsKey(m_ValidationObject.Name)  ?General.ToolFunctions.ToFloat(addvars[m_ValidationObject.Name]):m_ValidationObject.Float;
                        // Subtracting the difference tightens the limit. For example, reference 10
                        // and difference 3 allow at most 7, so 7 passes and 7.5 fails.
                        if (m_ValidationDiffObject != null) {
                            float dif=addvars!=null && addvars.ContainsKey(m_ValidationDiffObject.Name)  ?General.ToolFunctions.ToFloat(addvars[m_ValidationDiffObject.Name]) :m_ValidationDiffObject.Float;
                            val -= dif;
                        }
                        if (value <= val) {
							retval=true;
                        }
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
					if (m_ValidationObject!=null) {
						// The message gets the old value and the labels of the checked and
						// reference variables, but no switch or difference value.
						message= General.ToolFunctions.GetLabel(dtm.Resource,"GLOBAL",m_MessageId,m_MessageId,oldvalue.ToString()+"|"+General.ToolFunctions.GetLabel(dtm.Resource,variablename)+"|"+General.ToolFunctions.GetLabel(dtm.Resource,m_ValidationObject.Name),false);
					}
				}
				return message;
			}
		}
}
