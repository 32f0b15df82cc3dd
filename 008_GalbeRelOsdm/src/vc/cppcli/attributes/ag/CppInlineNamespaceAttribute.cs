/*
 * An assembly-level marker that may be applied several times. Its constructor ignores the
 * namespace string.
 */
namespace vc.cppcli.attributes.ag
{
	[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : System.Attribute
	{
		public CppInlineNamespaceAttribute(string inlineNamespace)
		{
		}
	}
}
