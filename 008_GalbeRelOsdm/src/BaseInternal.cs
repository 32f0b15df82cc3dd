/*
 * Holds one process-wide Hashtable shared by all users; Debug.InqCapiOsdmTableSize reports its
 * entry count.
 */
using System.ComponentModel;
using System.Collections;

namespace GalbeRel.Osdm 
{	
	/// <summary>
	/// OsdmServer Internal.
	/// </summary>    
    [EditorBrowsable (EditorBrowsableState.Never)]
    [Description ("Internal usage only.")]
    internal class BaseInternal
    {
        internal static Hashtable CAPI_OSDM_table = new Hashtable();
    }
}
