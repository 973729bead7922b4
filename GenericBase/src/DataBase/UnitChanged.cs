/*
 * Declares a void callback that receives a string for unit changes.
 */
namespace GenericBase.DataBase
{
	public delegate void UnitChanged(string Changed);
}
