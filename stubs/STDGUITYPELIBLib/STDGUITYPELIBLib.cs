// Stand-in for the interop assembly of the COM type library STDGUITYPELIB (standard GUI module layout):
// the contract between a layout host and the SDK controls that lay themselves out in label | value | unit
// columns (part 008 CWEmbeddedSDKControl). Only the members the project's code uses; the real IIDs are
// not known, so these are plain .NET interfaces for in-process use.
namespace STDGUITYPELIBLib
{
    /// <summary>Implemented by a control that the layout host places in columns.</summary>
    public interface ISTDGUIModuleLayout
    {
        void SetLayout(int nLenLabel, int nLenValue, int nLenUnit);
        void SetLayoutCallback(ISTDGUIModuleLayoutCB pCallback);
        void GetDimension(out int nLenLabel, out int nLenValue, out int nLenUnit, out int nHeight);
        void ReleaseLayout();
    }

    /// <summary>Supplied by the layout host: a control asks it to lay out again, or leaves it.</summary>
    public interface ISTDGUIModuleLayoutCB
    {
        void Layout();
        void ReleaseLayout();
    }
}
