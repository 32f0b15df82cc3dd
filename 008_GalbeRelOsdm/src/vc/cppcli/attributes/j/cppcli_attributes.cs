/*
 * Declares the same attribute class, CppInlineNamespaceAttribute, in each namespace under
 * vc.cppcli.attributes below. Every copy is internal and may be applied only to an assembly, any
 * number of times. Its constructor takes a string and keeps nothing of it.
 */
using System;

namespace vc.cppcli.attributes.j
{
	/// <summary>
	/// AllowMultiple lets one assembly carry several instances, each with its own string.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		/// <summary>
		/// The string is not stored in a field, but as a constructor argument it is still recorded
		/// in the assembly's metadata along with the attribute.
		/// </summary>
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.k
{
	/// <summary>
	/// Each namespace makes a distinct type, so the identical names do not clash; a file that
	/// imports several of these namespaces, as LoadAddinManager does, would find an unqualified
	/// CppInlineNamespaceAttribute ambiguous.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.aj
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.aw
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.cl
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.bk
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.bg
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.cy
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.cj
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.ak
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.cq
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}

namespace vc.cppcli.attributes.ct
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute (string x) { }
	}
}
