using GenericBase.BaseClasses;
using System.Runtime.InteropServices;

namespace GenericBase.FdtStateMachine
{
  [ComVisible(false)]
  public interface ICompModuleProvider
  {
    /// <summary>
    /// FuncInfo is passed by ref, so the provider may replace the caller's reference and not only
    /// fill it.
    /// </summary>
    void GetFunctions(ref FunctionInfo FuncInfo);
    /// <summary>
    /// lFlags is a C# long, 64 bits wide, so it can hold more bits than a 32-bit int.
    /// </summary>
    bool StartModule(string strModuleName, string strModuleProgID, string strInitString, long lFlags);
    /// <summary>
    /// Signals if a class is owner of the given Ressource identifier
    /// </summary>
    /// <param name="functionId">function id to check if it is processed by this module</param>
    /// <returns>true if the function defined by the given id is handled by the module</returns>
    bool IsHandlingFunction(int functionId);

    string GetOuterProgID(int functionId);
    string GetOuterGuid(int functionId);
    string GetInnerProgID(int functionId);
    /// <summary>
    /// Check if the given control is owned by the module
    /// </summary>
    /// <param name="ctrlInner">Control to be checked if it is processed by this module</param>
    /// <returns>true if the control is an ActiveX which is started by this module, otherwise false</returns>
    bool IsHandlingControl(object ctrlInner);

    /// <summary>
    /// Start and close are matched by functionId; the close call also takes the invoke id as a
    /// string.
    /// </summary>
    bool StartActiveXModule(string strModuleProgId, int functionId, string invokeId, object ctrlInner);
    bool CloseActiveXModule(int functionId, string strInvokeId);

  }

  /// <summary>
  /// interface extension 
  /// </summary>
  [ComVisible(false)]
  public interface ICompModuleProvider2 : ICompModuleProvider
  {
    /// <summary>
    /// Start a module directly providing the type for .Net campatible modules
    /// </summary>
    /// <param name="strModuleName">Module name</param>
    /// <param name="moduletype">Module type, provied if the module itself is a .Net object</param>
    /// <param name="strInitString">Initialization string</param>
    /// <param name="lFlags">specifies additional parameters</param>
    /// <returns></returns>
    bool StartModule(string strModuleName, System.Type moduletype, string strInitString, long lFlags);
  }

}
