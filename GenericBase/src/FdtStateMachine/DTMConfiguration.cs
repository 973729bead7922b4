/*
 * Holds per-DTM settings with defaults: no GC trigger on shutdown, nothing exported, and a 400 by
 * 300 GUI container created from the GUIContainer7 ProgID and GUID. OnlineValidationState is
 * get-only and stays true.
 */
namespace GenericBase.FdtStateMachine
{
    using GenericBase.BaseClasses;

    public class DTMConfiguration
    {
        public const string GUICONTAINER7_PROGID = "CWGUICONTAINER.GUIContainer7";
        public const string GUICONTAINER7_GUID = "DCC7F374-2488-4936-898F-515F7077C09F";

        public bool TriggerGCOnShutDown { get; set; } = false;
        public EXPORT ExportMode { get; set; } = EXPORT.NOTHING;
        public bool OnlineValidationState { get; } = true;
        public string ContainerProgId { get; set; } = GUICONTAINER7_PROGID;
        public string ContainerGuid { get; set; } = GUICONTAINER7_GUID;
        public int ContainerWidth { get; set; } = 400;
        public int ContainerHeight { get; set; } = 300;
    }
}
