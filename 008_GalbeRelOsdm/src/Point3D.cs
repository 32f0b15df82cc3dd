using System;
using System.Runtime.InteropServices;

namespace GalbeRel.Osdm
{
  /// <summary>
  /// Sequential layout with R8 fields gives three consecutive doubles (x, y, z; 24 bytes) for
  /// native interop.
  /// </summary>
  [Serializable()]
  [StructLayout(
  LayoutKind.Sequential,
  CharSet = CharSet.Auto)]
	//
	// Structure containing three coordinate values
	//
	public struct Point3D
	{
		/// <summary>
		/// x- Value
		/// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double x;
		/// <summary>
		/// y-Value
		/// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double y;
		/// <summary>
		/// z-Value
		/// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double z;

        public Point3D(double xc, double yc, double zc)
        {
            x = xc;
            y = yc;
            z = zc;
        }
	}
}
