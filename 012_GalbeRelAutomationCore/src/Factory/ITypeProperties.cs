namespace GalbeRel.AutomationCore.Factory
{
	/// <summary>
	/// API for implementations used by dynamic factories that need to supply additional
	/// info about the implementation.
	/// </summary>
	/// <remarks>
	/// 	<para>
	/// 	Some implementations might only provide certain behavior in certain situations, or
	/// 	there might be multiple implementations, and the appropriate implementation depends
	/// 	on the context in which the class is instantiated. Those classes can implement
	/// 	the API to help with this.
	/// 	</para>
	/// 	<para>
	/// 	Classes that don't provide an empty constructor need to be handled explicitly - the
	/// 	factory can't create instances for them. A typical scenario is to use a factory for
	/// 	client and server-side classes, such as action providers - then you don't want to
	/// 	instantiate the client-side action providers on the server as well.
	/// 	</para>
	/// 	<para>
	/// 	To use this API, simply implement the interface on all potentially candidate classes.
	/// 	</para>
	/// </remarks>
	public interface ITypeProperties
	{
		/// <summary>
		/// Returns whether this object is appropriate for the given list
		/// of arguments.
		/// </summary>
		/// <param name="args">List of custom type arguments</param>
		/// <returns>Whether the object appropriate for this context.</returns>
		bool Accepts(object[] args);
	}
}
