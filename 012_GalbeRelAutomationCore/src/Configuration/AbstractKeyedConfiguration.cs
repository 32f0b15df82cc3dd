/*
 * Adds a string key to a configuration so it can be held in a keyed ordered set. Because Key is
 * marked XmlIgnore, the serializer neither writes nor reads it, so after deserialization the key
 * must be set separately.
 */
using GalbeRel.AutomationCore.Collections;
using System.Xml.Serialization;

namespace GalbeRel.AutomationCore.Configuration
{
    public abstract class AbstractKeyedConfiguration : AbstractConfiguration, IKeyedObject<string>
    {
        /// <summary>
        /// The key.
        /// </summary>
        private string key;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">The key.</param>
        public AbstractKeyedConfiguration(string key)
        {
            this.key = key;
        }

        #region IKeyedObject<string> Members

        [XmlIgnore]
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        #endregion
    }
}
