/*
 * Registry in which each object is its own key. Register(t) stores t under t, and enumeration
 * walks the base class's Objects collection, cast to IEnumerator<T> for the generic form.
 */
using System.Collections;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore
{
    public class ObjectRegistry<T> : ObjectRegistry<T, T>, IEnumerable<T> where T : class, IDisposable2
    {
        public bool Register( T t )
        {
            return Register( t, t );
        }

        #region IEnumerable<T> Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Objects.GetEnumerator();
		}

		public IEnumerator<T> GetEnumerator()
        {
            return (IEnumerator<T>)Objects.GetEnumerator();
        }

        #endregion
    }
}
