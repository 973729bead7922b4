/*
 * Declares a void callback that receives the new OBJECT_STATUS value.
 */
using GenericBase.BaseClasses;

namespace GenericBase.DataBase
{
	public delegate void StatusChanged(OBJECT_STATUS Changed);
}
