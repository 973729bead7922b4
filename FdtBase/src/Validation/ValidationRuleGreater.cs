/*
 * Checks that a value reaches a threshold taken from another variable: either that variable plus
 * an offset or, in double mode, more than twice it. A failing value is replaced with the
 * threshold, and disable values on either side switch the check off. The reference variable is
 * resolved once at construction. Its value is read at each check, and an entry in addvars under
 * its name takes precedence.
 */
namespace FdtBase.Validation {
	using System.Runtime.InteropServices;
		using System.Collections;
		using System.Xml;
	using System;
	using GenericBase.BaseClasses;
	using GenericBase.DataBase;
	using GenericBase.FdtStateMachine;
	using GenericBase.Tracer;


		[ComVisibleAttribute(false)]
		internal  class ValidationRuleGreater:ValidationRule
		{
            private CWGenericDataType m_ValidationObject;
            string m_MessageId="";
			int m_Offset=0;
			bool m_DoubleFlag=false;
			bool m_DisableValueFlag=false;
			float m_DisableValue=0;
			bool m_DisableGreaterValueFlag=false;
			float m_DisableGreaterValue=0;

			public ValidationRuleGreater(CWTracer tracer,CWBaseDTM dtm,XmlElement baseelement):base(tracer) 
			{
				// Disable and DisableGreater are read through ToInt and stored as floats, to be
				// compared with the converted value.
				if (baseelement.HasAttribute("Disable")) {
					m_DisableValue=General.ToolFunctions.ToInt(baseelement.GetAttribute("Disable"));
					m_DisableValueFlag=true;
				}
				if (baseelement.HasAttribute("DisableGreater")) {
					m_DisableGreaterValue=General.ToolFunctions.ToInt(baseelement.GetAttribute("DisableGreater"));
					m_DisableGreaterValueFlag=true;
				}
				if (baseelement.HasAttribute("Message")) {
					m_MessageId=baseelement.GetAttribute("Message");
				}
				if (baseelement.HasAttribute("Offset")) {
					// Offset is upper-cased, so DOUBLE and DOUBLEINT match in any case. DOUBLEINT
					// means twice the reference plus one; any other text is parsed as a plain
					// numeric offset.
					string offset=baseelement.GetAttribute("Offset").ToUpper();
					if (offset =="DOUBLE") {
						m_DoubleFlag=true;
					}
					else if (offset =="DOUBLEINT") {
						m_DoubleFlag=true;
						m_Offset=1;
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
			internal override bool Validate(ref object datavalue,Hashtable addvars) {
				bool retval=false;
                float value=General.ToolFunctions.ToFloat(datavalue);
				// A value equal to Disable passes whatever the reference is.
				if (m_DisableValueFlag && value == m_DisableValue) {
					retval=true;
				}
                if (!retval) {
                    // Without a resolved reference variable, the rule passes.
                    if (m_ValidationObject != null) {
                        float val = addvars != null && addvars.ContainsKey(m_ValidationObject.Name) ? General.ToolFunctions.ToFloat(addvars[m_ValidationObject.Name]) : General.ToolFunctions.ToFloat(m_ValidationObject.Value);
						if (m_DisableGreaterValueFlag && m_DisableGreaterValue==val) {
							retval=true;
						}
                        if (!retval) {
							if (m_DoubleFlag){
								// Double mode needs strictly more than twice the reference. For
								// example, with reference 5 and DOUBLEINT, 10 fails and becomes
								// 11, while 10.5 passes.
								if (value>(val *2)){
									retval=true;
								}
								else {
									datavalue=val*2+m_Offset;
								}
							}
							else {
								// Plain mode is inclusive. For example, with reference 5 and
								// Offset 2, 7 passes, while 6 fails and becomes 7.
								if (value >= val + m_Offset) {
									retval=true;
								}
								else {
									datavalue=val+m_Offset;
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
						// The arguments are joined with '|': the old value, the labels of the
						// checked and reference variables, and the offset.
						message= General.ToolFunctions.GetLabel(dtm.Resource,"GLOBAL",m_MessageId,m_MessageId,oldvalue.ToString()+"|"+General.ToolFunctions.GetLabel(dtm.Resource,variablename)+"|"+General.ToolFunctions.GetLabel(dtm.Resource,m_ValidationObject.Name)+"|"+m_Offset.ToString(),false);
					}
				}
				return message;
			}
		}
}
