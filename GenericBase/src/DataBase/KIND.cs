namespace GenericBase.DataBase
{
	public enum KIND
	{
		/// <summary>
		/// DYNAMIC and STATIC take the implicit values 1 and 2 after LOCAL.
		/// </summary>
		LOCAL  = 0, // Attention: don't change the assignment of the constants!!
		DYNAMIC, // If you change it, you have to make changes in
		STATIC   // CWGenericDataType::IsLocal(), IsDynamic() and IsStatic().
	};
} // End namespace
