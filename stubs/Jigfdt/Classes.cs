// Stand-in for the namespace Jigfdt.Classes of the FDT interface assembly. 003's BaseControl.cs imports it and uses
// none of its types; a namespace needs one type to exist in a referenced assembly.
namespace Jigfdt.Classes
{
	internal static class NamespaceMarker
	{
	}
}
