/*
 * Assembly-level attribute carrying a namespace name; its constructor stores nothing, so only its
 * presence on the assembly remains.
 */
using System;

namespace vc.cppcli.attributes {

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string inlineNamespace)
		{
		}
	}
}
