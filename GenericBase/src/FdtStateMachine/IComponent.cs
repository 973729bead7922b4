using GenericBase.BaseClasses;
using GenericBase.Communication;
using GenericBase.Tracer;
using GenericBase.BusinessObject;
using System.Runtime.InteropServices;

namespace GenericBase.FdtStateMachine
{
  /// <summary>
  /// gives access to the different object managers
  /// </summary>
  [ComVisible(false)]
  public interface IComponent
  {
    /// <summary>
    /// initializes the reference to the different managers
    /// </summary>
    /// <param name="DTMModule">DTM module instance</param>
    /// <param name="CommModule">Communication module instance</param>
    /// <param name="BOModule">Business Object module instance</param>
    /// <param name="Tracer">Tracer instance</param>
    void InitializeComponent(CWBaseDTM DTMModule, CWBaseComm CommModule, CWBaseBusinessObject BOModule, CWTracer Tracer);
    /// <summary>
    /// releases the references.
    /// </summary>
    void ReleaseComponent();
  }
}
