/*
 * Declares a void callback that receives the changed value as object.
 */
namespace GenericBase.DataBase 
{
	public delegate void ValueChanged(object Changed);
}
