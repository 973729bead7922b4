/*
 * Declares a void callback that receives one bool for availability changes.
 */
namespace GenericBase.DataBase
{
	public delegate void AvailableChanged(bool Changed);
}
