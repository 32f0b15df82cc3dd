/*
 * Declares two identical internal assembly-level attributes in sibling namespaces a and b. Each
 * attribute may be applied more than once, and its constructor discards the namespace string.
 */
using System;

namespace vc.cppcli.attributes
{
namespace b
{
    [AttributeUsage(AttributeTargets.Assembly,AllowMultiple=true)]
        class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string ns) {}
    }
}
namespace a
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string ns) { }
    }
}

}
