/*
 * Checks that a value stays at or below another variable's value minus an offset, or below half of
 * it, and replaces a failing value with that limit. Disable values for the checked value or for
 * the reference switch the check off, and without a resolved reference the rule passes. The
 * reference is resolved once at construction. Its value is read at each check, and an entry in
 * addvars under its name takes precedence.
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
		internal  class ValidationRuleLesser:ValidationRule
		{
			
            private CWGenericDataType m_ValidationObject;
            string m_MessageId="";
			int m_Offset=0;
			bool m_HalfFlag=false;
			bool m_DisableValueFlag=false;
			float m_DisableValue=0;
			bool m_DisableLesserValueFlag=false;
			float m_DisableLesserValue=0;
			bool m_IntFlag=false;
			
			public ValidationRuleLesser(CWTracer tracer,CWBaseDTM dtm,XmlElement baseelement):base(tracer)
			{
				if (baseelement.HasAttribute("Disable")) {
					m_DisableValue=General.ToolFunctions.ToInt(baseelement.GetAttribute("Disable"));
					m_DisableValueFlag=true;
				}
				if (baseelement.HasAttribute("DisableLesser")) {
					m_DisableLesserValue=General.ToolFunctions.ToInt(baseelement.GetAttribute("DisableLesser"));
					m_DisableLesserValueFlag=true;
				}
				if (baseelement.HasAttribute("Message")) {
					m_MessageId=baseelement.GetAttribute("Message");
				}
				if (baseelement.HasAttribute("Offset")) {
					// The Offset keywords are compared exactly as written, unlike in the Greater
					// rule. HALF and HALFINT select half mode, and any other text is parsed as a
					// number.
					string offset=baseelement.GetAttribute("Offset");
					if (offset=="HALF") {
						m_HalfFlag=true;
					}
					else if (offset=="HALFINT") {
						m_HalfFlag=true;
						m_IntFlag=true;
					}
					else {
						m_Offset=General.ToolFunctions.ToInt(offset);
					}
				}

				if (baseelement.HasAttribute("Name")) {
					string variablename=baseelement.GetAttribute("Name");
					int variableid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,variablename);
					if (variableid>0) {
						m_ValidationObject=dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,variableid);
					}
					
				}

			}

			protected override bool Dispose(bool disposing) {
			    m_ValidationObject = null;
				return true;
			}
			internal override bool Validate(ref object datavalue, Hashtable addvars) {
				bool retval=false;
                float value=General.ToolFunctions.ToFloat(datavalue);
				if (m_DisableValueFlag && value == m_DisableValue) {
					retval=true;
				}
				if (!retval) {
					if (m_ValidationObject!=null) {
						float val = addvars!=null && addvars.ContainsKey(m_ValidationObject.Name) ?General.ToolFunctions.ToFloat(addvars[m_ValidationObject.Name]):General.ToolFunctions.ToFloat(m_ValidationObject.Value) ;
						// A reference equal to DisableLesser switches the check off.
						if (m_DisableLesserValueFlag && m_DisableLesserValue==val) {
							retval=true;
						}
						if (!retval) {
							if (m_HalfFlag){
								if (!m_IntFlag) {
									// HALF needs strictly less than half and corrects to exactly
									// half. For example, with reference 9, 4.4 passes and 5
									// becomes 4.5.
									if (value<(val/2f)){
										retval=true;
									}
									else {
										datavalue=(val/2f);
									}
								}
								else {
									int i_val=General.ToolFunctions.ToInt(val);
									int i_value=General.ToolFunctions.ToInt(value);
									// HALFINT corrects to the largest integer strictly below half
									// the reference. Reference 10 allows up to 4 and turns 5 into
									// 4; reference 9 also allows up to 4 and turns 6 into 4.
									if (((i_val)%2)==0) {
										if (i_value<(i_val/2)){
											retval=true;
										}
										else {
											// The corrected value here is an int, while the other
											// branches store a float.
											datavalue=(i_val/2-1);
										}
									}
									else {
										if (i_value<=(i_val/2)){
											retval=true;
										}
										else {
											datavalue=(i_val/2);
										}
									}
								}
							}
							else {
								// Plain mode is inclusive. For example, with reference 20 and
								// Offset 5, 15 passes and 16 becomes 15.
								if (value <= val - m_Offset) {
									retval=true;
								}
								else {
									datavalue=val-m_Offset;
								}

							}
						}
					}
					else {
						retval=true;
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
						// The arguments are the old value, the labels of the checked and reference
						// variables, and the offset, which stays 0 in half mode.
						message= General.ToolFunctions.GetLabel(dtm.Resource,"GLOBAL",m_MessageId,m_MessageId,oldvalue.ToString()+"|"+General.ToolFunctions.GetLabel(dtm.Resource,variablename)+"|"+General.ToolFunctions.GetLabel(dtm.Resource,m_ValidationObject.Name)+"|"+m_Offset.ToString(),false);
					}
				}
				return message;
			}
		}
}
