using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FdtFrame;
using Microsoft.Win32;
using Xunit;

namespace CommDTM.Windows.Tests
{
    public class DebugTests
    {
        static void Dump(Control c, string ind)
        {
            string extra = "";
            if (c is ComboBox cb) extra = " locked=" + F(c, "m_bLocked") + " ro=" + F(c, "m_bReadOnly") + " items=" + cb.Items.Count + " sel=" + cb.SelectedIndex + " [" + string.Join("|", cb.Items.Cast<object>().Take(5)) + "]";
            object cmf = null; for (var t = c.GetType(); t != null && cmf == null; t = t.BaseType) foreach (var fi in t.GetFields(System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.DeclaredOnly)) if (fi.FieldType == typeof(GenericSDK.ControlBase.IXPComponentManager)) cmf = fi.GetValue(c) ?? "null";
            extra += " cm=" + cmf;
            Console.WriteLine(ind + c.GetType().Name + " " + c.Name + " '" + c.Text + "' vis=" + c.Visible + " en=" + c.Enabled + extra);
            foreach (Control ch in c.Controls) Dump(ch, ind + "  ");
        }

        static Control Find(Control c, string name) { if (c.Name == name) return c; foreach (Control ch in c.Controls) { var r = Find(ch, name); if (r != null) return r; } return null; }
        static object F(object o, string f) { for (var t = o.GetType(); t != null; t = t.BaseType) { var fi = t.GetField(f, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance); if (fi != null) return fi.GetValue(o); } return "nofield"; }
        static object P(object o, string f) { return o.GetType().GetProperty(f, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance).GetValue(o); }
        [Fact]
        public void Dbg()
        {
            using (var map = Registry.LocalMachine.CreateSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM"))
                map.SetValue(@"\Device\HartModem0", "COM1");
            Frame frame = null;
            using (var created = new ManualResetEvent(false))
            {
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += (s, e) => Console.WriteLine("TE " + e.Exception.Message);
                var thread = new Thread(() => { frame = new Frame(); created.Set(); Application.Run(); });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                created.WaitOne();
            }
            Assert.True(frame.Ui(() => frame.Start(null)));
            foreach (var id in (Environment.GetEnvironmentVariable("DBG_IDS") ?? "100").Split(','))
            {
                Assert.True(frame.Ui(() => frame.OpenWindow("w" + id, Frame.FunctionCall(id))));
                Thread.Sleep(2000);
                frame.Ui(() => { var w = frame.windows["w" + id]; Dump(w, ""); var c = w.Controls[0];
                    foreach (var f in new[]{"m_SDKLabelModule","m_bOnInitializedCalled","m_AsyncConnectLabelModule","m_iDataSetLock","m_UserLevel","m_bLockGUI"}) Console.WriteLine(f + "=" + typeof(GuiControls.Containers.FDTSDKGuiContainer).GetField(f, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(c));
                    Console.WriteLine("CM=" + ((GuiControls.Containers.FDTSDKGuiContainer)c).ComponentManager);
                    try { var cc = (GuiControls.Containers.FDTGuiControlContainer)c; ((GuiControls.Interfaces.IBaseVariableManager)Find(w, Environment.GetEnvironmentVariable("DBG_CTL") ?? "cmbDTRControl")).InitializeControl(cc.ComponentManager, cc, cc); Console.WriteLine("init ok"); } catch (Exception e) { Console.WriteLine("INIT EXC " + e); }
                    var lbl = Find(w, "lblParity");
                    var cm = (GenericSDK.ControlBase.IXPComponentManager)F(lbl, "m_ComponentManager");
                    Console.WriteLine("lbl CM=" + cm + " same=" + ReferenceEquals(cm, ((GuiControls.Containers.FDTSDKGuiContainer)c).ComponentManager));
                    foreach (string sid in (System.Collections.IEnumerable)F(lbl, "m_SdkIdList")) { var comp = cm.GetComponent(sid); Console.WriteLine(" comp " + sid + " " + comp);
                      if (comp is GenericSDK.ControlBase.CWLabelModuleObserver lo) { Console.WriteLine("  LMH=" + P(lo,"LabelModuleHandle") + " lm=" + P(lo,"SDKLabelModule") + " lang=" + P(lo,"CurrentLanguage"));
                        foreach (var v in ((System.Collections.Hashtable)F(lo, "m_LabelModuleObserverList")).Values) Console.WriteLine("   h=" + v.GetType().GetProperty("Handle").GetValue(v)); } }
                    var bo = (GenericBase.BusinessObject.CWCustomBusinessObject)((GenericBase.FdtStateMachine.CWBaseDTM)frame.Dtm).BOModule;
                    foreach (var n in new[]{"MenuConfiguration","MenuConfigurationExtModem","ButtonApply","VarBaudRate"}) Console.WriteLine(n + " id=" + bo.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE, n));
                    if (id == "100") { var cmi = (ComboBox)Find(w, "cmbCommunucationInterface"); cmi.SelectedIndex = 1; }
                    return true; });
                Thread.Sleep(1000);
                frame.Ui(() => { var w = frame.windows["w" + id]; Dump(w, "");
                    var bo = (GenericBase.BusinessObject.CWCustomBusinessObject)((GenericBase.FdtStateMachine.CWBaseDTM)frame.Dtm).BOModule;
                    foreach (var n in new[]{"VarCommunicationInterface","VarBaudRate","VarRts","VarDtr"}) Console.WriteLine(n + " =" + bo.GetObject(GenericBase.BaseClasses.DATASET.OFFLINE, bo.GetIdByName(GenericBase.BaseClasses.DATASET.OFFLINE, n)).Value);
                    return true; });
            }
            frame.Release();
        }
    }
}
