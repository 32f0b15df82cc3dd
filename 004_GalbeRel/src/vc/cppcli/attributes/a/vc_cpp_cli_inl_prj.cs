/*
 * Declares two identical assembly-level attributes in separate namespaces. Each takes a name
 * string that its constructor discards, and several may be applied to one assembly.
 */
namespace vc.cppcli.attributes.a
{
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string name)
		{
		}
	}
}

namespace vc.cppcli.attributes.b
{
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string name)
		{
		}
	}
}
