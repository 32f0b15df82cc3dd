namespace GalbeRel.AutomationCore.Factory
{
	/// <summary>
	/// Interface implemented by factories that allows
	/// configuration objects to set the desired class type.
	/// </summary>
	public interface IConfigurableFactory<T>
	{
		/// <summary>
		/// The class to be created by this factory.
		/// </summary>
		string ClassName {get;set;}

		/// <summary>
		/// Creates an new instance of the class specified by
		/// the ClassName property.
		/// </summary>
		/// <returns></returns>
		T CreateInstance();
	}
}
