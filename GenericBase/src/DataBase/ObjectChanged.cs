/*
 * Declares a void callback that receives the changed CWGenericDataType object.
 */
namespace GenericBase.DataBase
{
	public delegate void ObjectChanged(CWGenericDataType Changed);
}
