/*
 * Declares a void callback that receives the new HANDLING value.
 */
using GenericBase.BaseClasses;

namespace GenericBase.DataBase
{
  public delegate void HandlingChanged(HANDLING Changed);
}
