using System;
using System.Xml.Serialization;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging {
    // This class encapsulates the name and namespace of a type to be serialized/deserialized.
    // This information is used as a key to find the registered type.
    internal class XmlSerializationInfo {
		private string typeName;
		private string typeNamespace;

        internal XmlSerializationInfo(string typeName, string typeNamespace) {
            this.typeName = typeName;
			// An empty namespace is treated as null, so "" and null produce the same key.
			typeNamespace = (typeNamespace != string.Empty) ?typeNamespace : null;
            this.typeNamespace = typeNamespace;
        }

        /// <summary>
        /// For example, type "Foo" in namespace "Bar" gives "Bar.Foo", and with no namespace it
        /// gives just "Foo".
        /// </summary>
        private string Identifier {
            get {
                if (typeNamespace == null)
                {
                    return this.typeName;
                }

                return typeNamespace + "." + typeName;
            }
        }

        /// <summary>
        /// Equality and hashing both use Identifier, so a type name and namespace that join to the
        /// same string count as one key.
        /// </summary>
        public override int GetHashCode() {
            return Identifier.GetHashCode();
        }

        public override bool Equals(object obj) {
            XmlSerializationInfo info = obj as XmlSerializationInfo;
            if (info == null) {
                return false;
            }

            return Identifier.Equals(info.Identifier);
        }
    }
}
