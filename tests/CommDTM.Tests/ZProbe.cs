using Xunit;
namespace CommDTM.Tests {
public class ZProbe {
  [Fact] public void Which() {
    var dtm = new DtmMain(); var bo = (DtmBo)dtm.BOModule;
    bo.InitializeDataSet("HART Communication DTM");
    try { bo.AddDataItem(new CommDTM.Variables.DataItemSerialInterface(OBJID.LabelPortNotAvailable, OBJID.VarSerialInterfaceList, OBJID.VarSerialInterfaceDes, bo)); }
    catch (System.Exception e) { System.Console.WriteLine("EXC " + e); }
  }
}}
