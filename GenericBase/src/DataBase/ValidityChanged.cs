/*
 * Declares a void callback that receives one bool for validity changes.
 */
namespace GenericBase.DataBase
{
	public delegate void ValidityChanged(bool Changed);
}
