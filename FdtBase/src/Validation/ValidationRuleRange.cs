/*
 * Checks that a numeric value falls inside at least one of several inclusive ranges read from
 * RANGEENTRY children, and clamps a failing value to the overall bounds. The constructor fixes
 * each entry's bounds from literals, or from other variables' values at that moment. It also
 * records the lowest minimum and the highest maximum across all entries for clamping.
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
		internal   class ValidationRuleRange:ValidationRule
		{
			ArrayList m_MinList=new ArrayList();
	        ArrayList m_MaxList=new ArrayList();

	        /// <summary>
	        /// These running extremes start with the maximum at 0 and the minimum at 10000000, and
	        /// each entry can only widen them.
	        /// </summary>
	        readonly double m_MaxValue;
			readonly double m_MinValue=10000000;
			readonly string m_MessageId="";

			public ValidationRuleRange(CWTracer tracer,CWBaseDTM dtm,XmlElement baseelement):base(tracer)
			{
				if (baseelement.HasAttribute("Message")) {
					m_MessageId=baseelement.GetAttribute("Message");
				}
				foreach (XmlElement subnode in baseelement.ChildNodes ) {
					if (subnode.Name=="RANGEENTRY") {
						// An entry without Min or Max gets min 10000000 and max 0, which the check
						// below collapses to the single value 0.
						double minval=10000000;
						double maxval=0;
						if (subnode.HasAttribute("Min")) {
							minval=General.ToolFunctions.ToUltraDouble(subnode.GetAttribute("Min"));
						}
						if (subnode.HasAttribute("MinVariable")) {
							string variablename=subnode.GetAttribute("MinVariable");
							int variableid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,variablename);
							if (variableid>0) {
								// A variable bound overrides a literal one and is read only once,
								// here, converted to single precision, so later changes to that
								// variable do not move the range.
								minval=Convert.ToSingle(dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,variableid).Value);
							}
						}
						if (subnode.HasAttribute("Max")) {
							maxval=General.ToolFunctions.ToUltraDouble(subnode.GetAttribute("Max"));
						}
						if (subnode.HasAttribute("MaxVariable")) {
							string variablename=subnode.GetAttribute("MaxVariable");
							int variableid=dtm.BOModule.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE,variablename);
							if (variableid>0) {
								maxval=Convert.ToSingle(dtm.BOModule.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE,variableid).Value);
							}
						}
						// An inverted entry is collapsed to its maximum. For example, Min 8 with
						// Max 5 accepts only 5.
						if (minval>maxval) {
							minval=maxval;
						}
						if (m_MinValue > minval) {
							m_MinValue=minval;
						}
						if (m_MaxValue < maxval) {
							m_MaxValue=maxval;
						}
						m_MinList.Add(minval);
						m_MaxList.Add(maxval);
					}
				}
			}

			protected override bool Dispose(bool disposing) {
			    if (disposing)
			    {
			        m_MinList.Clear();
			        m_MaxList.Clear();
			    }
			    m_MinList = null;
			    m_MaxList = null;
				return true;
			}
			internal override bool Validate(ref object datavalue, Hashtable addvars) {
				bool retval=false;
				double value=General.ToolFunctions.ToDouble(datavalue);
				// A zero value is normalized to an int 0 before the range checks.
				if (value == 0)  {
					datavalue=0;
				}

			    for (int i=0;i<m_MaxList.Count;i++)
			    {
			        double minval=(double)m_MinList[i];
			        double maxval=(double)m_MaxList[i];
                    if (value >= minval && value <= maxval)
                    {
                        retval = true;
                        break;
                    }
			    }
			    if (!retval) {
                    // Clamping uses the overall bounds, not the nearest entry. With entries 1-5
                    // and 10-20, 7 fails and becomes 1, while 25 becomes 20.
                    datavalue = value > m_MaxValue ? m_MaxValue : (object) m_MinValue;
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
					double minvalue=0;
					double maxvalue=0;
					// Only the first entry's bounds appear in the message, or 0 and 0 when there
					// are no entries.
					if (m_MaxList.Count>0) {
						minvalue=(double)m_MinList[0];
						maxvalue=(double)m_MaxList[0];
					}
					message= General.ToolFunctions.GetLabel(dtm.Resource,"GLOBAL",m_MessageId,m_MessageId,oldvalue.ToString()+"|"+General.ToolFunctions.GetLabel(dtm.Resource,variablename)+"|"+minvalue.ToString()+"|"+maxvalue.ToString(),false);
				}
				return message;
			}
		}
}
