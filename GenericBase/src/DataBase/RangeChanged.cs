/*
 * Declares a void callback that receives an object array for range changes.
 */
namespace GenericBase.DataBase
{
	public delegate void RangeChanged(object[] Changed);
}
