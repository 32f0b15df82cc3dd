using System.Collections;
using System.Collections.Generic;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore {
    /// <summary>
    /// Manages a dynamic list of objects of a single type 
    /// where each object is associated with a unique name
    /// </summary>
    public class ObjectRegistry<T> : ObjectRegistry<T, T>, IEnumerable<T>
        where T : class, IDisposable2 {

        /// <summary>
        /// Registers an object using it's name for identification
        /// </summary>
        public bool Register(T t) {
            // The object is registered under itself, as both key and value.
            return Register(t, t);
        }

        #region IEnumerable<T> Members

        IEnumerator IEnumerable.GetEnumerator() {
            return Objects.GetEnumerator();
        }

        /// <summary>
        /// Hides the base enumerator so that foreach yields T directly instead of the base element
        /// type.
        /// </summary>
        public new IEnumerator<T> GetEnumerator() {
            return Objects.GetEnumerator();
        }

        #endregion
    }
}
