using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System;
using Microsoft.Win32;
using System.Security;

using GalbeRel.Internal;

namespace GalbeRel.Osdm {
	public class AddinCompiler : MarshalByRefObject
	{
		public 			AddinCompiler()
		{
		}
	}// class AddinCompiler ends
}
