namespace GenericBase.Tracer {
	using BaseClasses.Xml;
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;
	using GenericBase.BaseClasses;

	/// <summary>
	/// Per-DTM tracer. Text goes to the shared debug viewer through FSDebugTrace, and to an
	/// optional log file, filtered by per-module levels read from DebugCfg.xml.
	/// </summary>
	public class CWTracer {
		private FdtStateMachine.CWBaseDTM _DTMModule = null;
		private string _strPrefix = "";
		/// <summary>
		/// Shared by every tracer in the process. Each InitializeComponents call takes the next
		/// number for its prefix and log file name.
		/// </summary>
		private static int _ID = 0;
		private Hashtable _TraceLevel = null;       // collection of all active trace-levels for all modules
		private bool _bTraceEnabled = false;        // main-switch for all gbase-tracing
		private int _iStackTraceLevel = 0;          // activate tracing of method begin (add. containing parameters)
													// and end for each method(property)
		private StreamWriter _fLogStream = null;    // reference to logfile
		private readonly FSDebugTrace _FSDebugTrace;

		internal CWTracer() {
			_TraceLevel = new Hashtable();
			// Constructing FSDebugTrace runs its Initialize, which looks for the viewer and may
			// replace the static connection shared by all tracers.
			_FSDebugTrace = new FSDebugTrace();
		}

		internal void InitializeComponents(FdtStateMachine.CWBaseDTM DTMModule) {
			_DTMModule = DTMModule;
			// For example, _ID 3 gives "03" and a prefix of "[Asm/03]  ". Values of 100 or more
			// keep all their digits.
			string prefixid = _ID.ToString().PadLeft(2, '0');
			_strPrefix = "[" + _DTMModule.AssemblyName + "/" + prefixid + "]  ";
			// Incremented after use, so the first tracer in the process gets "00".
			_ID += 1;
			string strFileFound;
			try {
				strFileFound = FileUtils.LoadTextFile(DTMModule.DtmDataPath + "\\DebugCfg.xml");
				// An empty result skips all configuration. No module gets a level, so
				// CheckTraceLevel is always false, and the stack trace level stays 0.
				if (strFileFound != "") {
					XmlSeeker xmlDebugConf = new XmlSeeker(strFileFound);
					XmlNode aNode = xmlDebugConf.SelectSingleNode("//gbd:gbDebug//StackTrace/@value");
					if (aNode != null) {
						// A non-numeric value throws into the outer catch, which skips the log
						// file and all module levels.
						_iStackTraceLevel = Convert.ToInt32(aNode.InnerText);
					}
					aNode = xmlDebugConf.SelectSingleNode("//gbd:gbDebug//LogFile/@filename");
					if (aNode != null) {
						try {
							string strFileName = aNode.InnerText;
							// The number goes before the first dot. "trace.log" with "01" becomes
							// "trace01.log", and "trace.v2.log" becomes "trace01.v2.log". A name
							// without a dot gets it at the end.
							int PointPos = strFileName.IndexOf(".");
							if (PointPos >= 0) {
								strFileName = strFileName.Substring(0, PointPos) + prefixid + strFileName.Substring(PointPos, strFileName.Length - PointPos);
							} else {
								strFileName = strFileName + prefixid;
							}
							// An old file of the same name is removed so each session starts
							// empty. The inner catch lets module levels still load when the file
							// cannot be created.
							if (File.Exists(strFileName)) {
								File.Delete(strFileName);
							}
							_fLogStream = File.CreateText(strFileName);
							// Lines reach the disk as they are written, without waiting for
							// ReleaseComponents to close the stream.
							_fLogStream.AutoFlush = true;
						} catch (Exception e) {
							Exception(TRACE_MODULE.GENERICBASE, e);
						}
					}
					// Only the modules listed here get a level; any other TRACE_MODULE bit never
					// traces. Hashtable.Add throws on a key already present, so a second call on
					// the same instance stops here in the outer catch and keeps the first levels.
					AddModuleTraceLevel(TRACE_MODULE.GENERICBASE, "GenericBase", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.COMMUNICATION, "Communication", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.DTM1, "DTM1", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.DTM2, "DTM2", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.DTM3, "DTM3", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.DTM4, "DTM4", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.FDT, "FDT", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.SDK, "SDK", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.JOB, "JOB", ref xmlDebugConf, ref _TraceLevel);
					AddModuleTraceLevel(TRACE_MODULE.CHANNEL, "CHANNEL", ref xmlDebugConf, ref _TraceLevel);
				}
			} catch (Exception e) {
				Exception(TRACE_MODULE.GENERICBASE, e);
			}
		}

		/// <summary>
		/// A module with no entry is stored as 0, so the key always exists. Any level above 0 sets
		/// the main switch that IsEnabled reads.
		/// </summary>
		private void AddModuleTraceLevel(TRACE_MODULE trcModule, string strConfigName, ref XmlSeeker xmlSeeker, ref Hashtable htTraceLevel) {
			int iLevel = 0;
			XmlNode aNode = xmlSeeker.SelectSingleNode("//gbd:gbDebug//Module[@name=\"" + strConfigName + "\"]/@level");
			if (aNode != null) {
				iLevel = Convert.ToInt32(aNode.InnerText);
				if (iLevel > 0) {
					_bTraceEnabled = true;
				}
			}
			htTraceLevel.Add(trcModule, iLevel);
		}

		/// <summary>
		/// Checks whether the CWTracer or any of its FSTracers are enabled for writing trace data (see gbase513_Debug.xml).
		/// </summary>
		/// <param name="trcModule">
		///	Can be any combination of the given TRACE_MODULE constants, combined with the OR-operator.<br />
		/// Example: checkTraceLevel(TRACE_MODULE.CHANNEL | TRACE_MODULE.DTM1 |TRACE_MODULE.GENERICBASE, TRACE_LEVEL.L2_LOW)
		/// </param>
		public bool CheckTraceLevel(TRACE_MODULE trcModule, TRACE_LEVEL enTraceLevel) {
			// Each set bit is tested separately. The result is true if any selected module's
			// configured level reaches the requested one. For example, with DTM1 configured at or
			// above the requested level, CHANNEL | DTM1 returns true even when CHANNEL is 0. A
			// zero mask returns false.
			bool result = false;

			if ((trcModule & TRACE_MODULE.COMMUNICATION) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.COMMUNICATION, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.DTM1) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.DTM1, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.DTM2) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.DTM2, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.DTM3) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.DTM3, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.DTM4) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.DTM4, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.FDT) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.FDT, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.GENERICBASE) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.GENERICBASE, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.SDK) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.SDK, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.JOB) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.JOB, enTraceLevel);
			}

			if ((trcModule & TRACE_MODULE.CHANNEL) > 0) {
				result |= CheckSingleTraceLevel(TRACE_MODULE.CHANNEL, enTraceLevel);
			}

			return result;
		}

		/// <summary>
		///  .Net needs this, because GenericBase.FSDebugTracer.FSDebugTracer.TraceLevel is not a global static attribute
		/// </summary>
		private bool CheckSingleTraceLevel(TRACE_MODULE trcModule, TRACE_LEVEL enTraceLevel) {
			bool result = false;

			// A requested level of 0 or below never matches. A module stored as 0 therefore
			// matches nothing.
			if (_TraceLevel != null && _TraceLevel.Contains(trcModule) && ((int)enTraceLevel) > 0) {
				result = ((int)_TraceLevel[trcModule] >= (int)enTraceLevel);
			}
			return result;
		}

		/// <summary>
		/// Later Trace calls still reach the viewer, since every file write checks for a null
		/// stream.
		/// </summary>
		internal void ReleaseComponents() {
			_DTMModule = null;
			if (_fLogStream != null) {
				_fLogStream.Close();
				_fLogStream = null;
			}
		}

		public void TraceIn() {
			if (_iStackTraceLevel > 0) {
				// FSDebugTrace.TraceIn reads StackFrame(2), skipping itself and this wrapper, so
				// it reports the method that called CWTracer.TraceIn. A level above 1 also lists
				// that method's parameters.
				FSDebugTrace.TraceIn(_iStackTraceLevel);
			}
		}

		public void TraceOut() {
			if (_iStackTraceLevel > 0) {
				FSDebugTrace.TraceOut();
			}
		}

		public void Trace(TRACE_MODULE Module, TRACE_LEVEL Level, string strText) {
			if (CheckTraceLevel(Module, Level)) {
				string strTraceData = _strPrefix + strText;
				// The file gets the text unchanged, line breaks included.
				if (_fLogStream != null) {
					_fLogStream.WriteLine(strTraceData);
				}
				// Line breaks are removed only for the viewer, so one call shows as one viewer
				// line.
				strTraceData = strTraceData.Replace("\n", "");
				strTraceData = strTraceData.Replace("\r", "");

				Trace(PROT.PTRACE, strTraceData);
			}
		}

		/// <summary>
		/// Unlike Trace, the text keeps its line breaks in the viewer.
		/// </summary>
		public void Error(TRACE_MODULE Module, TRACE_LEVEL Level, string strText) {
			if (CheckTraceLevel(Module, Level)) {
				Trace(PROT.PERROR, _strPrefix + strText);
				if (_fLogStream != null) {
					_fLogStream.WriteLine(_strPrefix + strText);
				}
			}
		}

		public void Exception(TRACE_MODULE Module, Exception ex) {
			// StackFrame(1) is the method that called Exception. The output is written regardless
			// of the configured trace levels.
			System.Reflection.MethodBase methodBase = new System.Diagnostics.StackFrame(1).GetMethod();
			string trcText = _strPrefix + "Exception caught in " + methodBase.ReflectedType.Name + "::" + methodBase.Name + ": " + ex.Message + " [" + ex.Source + "]";
			Trace(PROT.PERROR, trcText);
			if (_fLogStream != null) {
				_fLogStream.WriteLine(trcText);
			}
		}

		public void Exception(TRACE_MODULE Module, string strAdditionalInfo, Exception ex) {
			System.Reflection.MethodBase methodBase = new System.Diagnostics.StackFrame(1).GetMethod();
			// The additional text goes out as its own line, before the exception line, to both the
			// viewer and the file.
			string trcText = _strPrefix + strAdditionalInfo;
			Trace(PROT.PERROR, _strPrefix + strAdditionalInfo);
			if (_fLogStream != null) {
				_fLogStream.WriteLine(trcText);
			}
			trcText = _strPrefix + "Exception caught in " + methodBase.ReflectedType.Name + "::" + methodBase.Name + ": " + ex.Message + " [" + ex.Source + "]";
			Trace(PROT.PERROR, trcText);
			if (_fLogStream != null) {
				_fLogStream.WriteLine(trcText);
			}
		}

		public void Assert(bool bCheck, string strMessage) {
			// Only a failed check produces output.
			if (bCheck) {
				return;
			}
			System.Reflection.MethodBase methodBase = new System.Diagnostics.StackFrame(1).GetMethod();
			string trcText = _strPrefix + "Assertion failed in " + methodBase.ReflectedType.Name + "::" + methodBase.Name + ": " + strMessage;
			Trace(PROT.PERROR, trcText);
			if (_fLogStream != null) {
				_fLogStream.WriteLine(strMessage);
			}
		}

		/// <summary>
		/// Checks whether the CWTracer or any of its FSTracers are enabled for writing trace data (see gbase513_Debug.xml).
		/// </summary>
		public bool IsEnabled {
			// True only when some module level is above 0 and either a file is open or the viewer
			// has accepted a call. TraceIsEnabled stays false until the first successful send,
			// even when the viewer is connected.
			get { return (_bTraceEnabled && (FSDebugTrace.TraceIsEnabled || _fLogStream != null)); }
		}

		public void Params(TRACE_MODULE Module, TRACE_LEVEL Level, params object[] objValues) {
			// Parameter names come from the calling method's signature. When the value count
			// differs from the parameter count, nothing is traced. A null value throws in
			// ToString, and the whole line is dropped.
			System.Reflection.ParameterInfo[] methodParams = new System.Diagnostics.StackFrame(1).GetMethod().GetParameters();
			string str = null;
			if (objValues.Length == methodParams.Length) {
				try {
					str = "[NoParameters]";
					for (int iAnz = 0; iAnz < objValues.Length; iAnz += 1) {
						str = str + "[" + methodParams[iAnz].Name + ":" + objValues[iAnz].ToString() + "] ";
					}
				} catch {
					str = null;
				}
			}
			if (str != null) {
				Trace(Module, Level, str);
			}
		}

		/// <summary>
		/// Outputs the given text in the debug/trace inter process connection. 
		/// This function can be used to send arbitrary data like debug/trace data or just milestones of the current 
		/// function run to a connected debug/trace tool. For example the FSDebugTracer. The function reads this 
		/// configuration automatically from the registry and connects to that target or if not existing ignores the 
		/// calls. This debug feature may also be used in the release version of the hosting application.
		/// </summary>
		/// <param name="prot">Type of the debug message.</param>
		/// <param name="strText">Text message to output.</param>
		private static void Trace(PROT prot, string strText) {
			// Static, so every tracer instance shares the one viewer connection held by
			// FSDebugTrace.
			FSDebugTrace.ShowData(prot, strText);
		}
	}


	/// <summary>
	/// The FSDebugTrace Debug Class wraps the InProcess Object interface. 
	/// Internally the class tries to establish a link to the InProcess Class of the 
	/// ActiveDebugger which is registered with the programmatic ID "FSDebugTrace.clsDebugTrace".
	/// If this link does not exists the system ignores it for the entire application without 
	/// any error messages.
	/// </summary>
	public class FSDebugTrace {
		/// <summary>Notional interface pointer.</summary>
		private static object m_TracObj = null;
		/// <summary>Currently invoked stacklevel (used only when "TraceIn/TraceOut ......" is used.</summary>
		private static int m_StackDepth = 0;
		/// <summary>Tracer identifier as string (full assembly path).</summary>
		private static string m_Name = "";
		/// <summary>Caches the interfacetype for late binding.</summary>
		private static System.Type m_TracType;

		/// <summary>
		/// Set only after a ShowData call succeeds, and cleared when one fails.
		/// </summary>
		public static bool TraceIsEnabled { get; private set; } = false;

		/// <summary>
		/// The name is static and set once per process. A full name "Lib, Version=…" yields "Lib".
		/// </summary>
		private void Initialize() {
			if (m_Name.Length == 0) {
				string name = this.GetType().Assembly.FullName;
				name = name.Substring(0, name.IndexOf(','));
				TraceName = name;
			}

			// The COM object is created only while a window with this title exists. Otherwise the
			// existing static connection is left as it is.
			var intptr = GenericBase.BaseClasses.BaseFunctions.FindWindow(null, "SELBERO Debug Tracer");
			if (!intptr.Equals(new IntPtr(0))) {
				try {
					m_TracType = System.Type.GetTypeFromProgID("FSDebugTrace.clsDebugTrace");
					m_TracObj = Activator.CreateInstance(m_TracType);
				} catch {
					// Without the object, every later send is skipped.
					m_TracObj = null;
				}
			}
		} // Initialize

		/// <summary>Construtor</summary>
		public FSDebugTrace() {
			this.Initialize();
		} // New

		/// <summary>The is the logical debug/trace etc. application name which identifies the object hierarchy in the tracing tool e.g.</summary>
		public string TraceName {
			set {
				m_Name = value;
			}
		}

		/// <summary>
		/// Outputs the given text in the debug/trace inter process connection. This function can be used to send
		/// arbitrary data like debug/trace data or just milestones of the current function run to a connected debug/trace
		/// tool. For example the FSDebugTracer.
		/// </summary>
		/// <param name="typ">Type of the debug message.</param>
		/// <param name="datastr">Text message to output.</param>
		public static void ShowData(PROT typ, string datastr) {
			// The three leading spaces indent text that comes through ShowData.
			TraceData(typ, "   " + datastr);
		}


		/// <summary>Outputs the given text in the debug/trace inter process connection. Used internally only.</summary>
		/// <param name="typ">Type of the debug message.</param>
		/// <param name="datastr">Text message to output.</param>
		protected static void TraceData(PROT typ, string datastr) {
			try {
				if (m_TracObj != null) {
					// Layout is " [depth] ", then two spaces per depth level, then the text. Depth
					// 3 gives " [03] " followed by six spaces.
					object[] InvArgs = { m_Name, (int)typ, " [" + m_StackDepth.ToString().PadLeft(2, '0') + "] " + "".PadLeft(m_StackDepth * 2, ' ') + datastr };
					m_TracType.InvokeMember("ShowData",
						(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod),
						null,
						m_TracObj,
						InvArgs);
					if (m_TracObj != null) {
						TraceIsEnabled = true;
					}
				}
			} catch {
				// A failed call drops the connection for the whole process, until a new
				// FSDebugTrace instance finds the viewer again.
				m_TracObj = null;
				TraceIsEnabled = false;
			}

		}

		/// <summary>
		/// Detects the call, method name and parameter information of the class where this function is invoked from. 
		/// And sent this information the debugger. Since the information comes from the .NET CLR, there no 
		/// fundamental limitations to the variable object structures like SAFEARRAYs. The code macro Ref(Non-)Trace(Out/In) 
		/// uses this function to safe code lines.
		/// </summary>
		/// <param name="iLevel">Warning: Don't use this paramter; it may disappear in the future!</param>
		public static void TraceIn(int iLevel) {
			if (m_TracObj != null) {
				try {
					// Frame 2 skips this method and its wrapper in CWTracer.
					System.Reflection.MethodBase methodBase = new System.Diagnostics.StackFrame(2).GetMethod();
					TraceData(PROT.PTRACE, "-> " + methodBase.ReflectedType.Name + "::" + methodBase.Name);
					if (iLevel > 1) {
						foreach (System.Reflection.ParameterInfo p in methodBase.GetParameters()) {
							System.Reflection.MemberInfo m = p.Member;
							TraceData(PROT.PTRACE, "Parameter " + p.Name + ":" + m.ToString() + ":" + m.ReflectedType.ToString());
						}
					}
					// Raised after the entry line, so that line shows the caller's depth. It is
					// not raised when there is no viewer or when sending throws.
					m_StackDepth += 1;
				} catch {
				}
			}
		}

		/// <summary>
		/// Detects the call, method name and parameter information of the class where this function is invoked from.
		/// And sent this information the debugger. Since the information comes from the .NET CLR, there no 
		/// fundamental limitations to the variable object structures like SAFEARRAYs. The code macro RefTraceOut / 
		/// RefNonTraceOut uses this function to safe code lines.
		/// </summary>
		public static void TraceOut() {
			if (m_TracObj != null) {
				try {
					System.Diagnostics.StackFrame oDbgStack = new System.Diagnostics.StackFrame(2);
					// Lowered before the exit line so it lines up with its entry line. The clamp
					// absorbs a TraceOut without a matching TraceIn.
					m_StackDepth -= 1;
					if (m_StackDepth < 0) {
						m_StackDepth = 0;
					}
					System.Reflection.MethodBase methodBase = oDbgStack.GetMethod();
					TraceData(PROT.PTRACE, "<- " + methodBase.ReflectedType.Name + "::" + methodBase.Name);
				} catch {
				}
			}
		}

		/// <summary>
		/// Detects the call, method name and parameter information of the class where this function is invoked from.
		/// And sent this information the debugger. Since the information comes from the .NET CLR, there no 
		/// fundamental limitations to the variable object structures like SAFEARRAYs. The code macro RefTraceOut / 
		/// RefNonTraceOut uses this function to safe code lines.
		/// </summary>
		public static void TraceOut(BaseClasses.TimeMeasure debugtime) {
			try {
				// Frame 1, so this overload is meant to be called directly by the traced method.
				// Depth is lowered even when no viewer is connected.
				System.Diagnostics.StackFrame oDbgStack = new System.Diagnostics.StackFrame(1);
				m_StackDepth -= 1;
				if (m_StackDepth < 0) {
					m_StackDepth = 0;
				}
				System.Reflection.MethodBase methodBase = oDbgStack.GetMethod();
				string strTrace = methodBase.ReflectedType.Name + "::" + methodBase.Name;
				if (debugtime != null) {
					strTrace += " (" + debugtime.ToString() + ")";
				}
				if (m_TracObj != null) {
					TraceData(PROT.PTRACE, "<- " + strTrace);
				}
			} catch {
			}
		}

		/// <summary>Sends the exception to the debugger.</summary>
		public static void ShowException(Exception exp) {
			try {
				System.Reflection.MethodBase methodBase = new System.Diagnostics.StackFrame(1).GetMethod();
				TraceData(PROT.PERROR, "ERROR: " + exp.Message);
			} catch {
			}
		}
	}
}
