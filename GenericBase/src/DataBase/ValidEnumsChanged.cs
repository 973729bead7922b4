/*
 * Declares a void callback that receives an int array of valid enums.
 */
namespace GenericBase.DataBase
{
	public delegate void ValidEnumsChanged(int[] Changed);
}
