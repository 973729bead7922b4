/*
 * Declares a void callback that receives one int for icon changes.
 */
namespace GenericBase.DataBase
{
	public delegate void IconChanged(int Changed);
}
