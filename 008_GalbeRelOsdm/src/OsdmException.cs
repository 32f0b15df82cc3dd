/*
 * Base of the OSDM exceptions. The internal constructor stores a native result code as HResult,
 * sets a fixed Source and help file, and keeps the message. The remaining members forward to
 * System.Exception and carry Description attributes for callers. HResult hides Exception.HResult
 * with a public getter and a setter limited to derived classes in this assembly.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[Serializable]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(false)]
	[Guid("1A4716CA-9892-4617-9A17-A14AD042B832")]
	[Description("OSDM Exception object")]
	public class OsdmException : System.ApplicationException, System.Runtime.Serialization.ISerializable, GalbeRel.Osdm.IOsdmException
	{
		private protected OsdmException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// hresult is the numeric result code that callers later read through HResult.
		/// </summary>
		internal OsdmException(int hresult, string err_msg)
			: base(err_msg)
		{
			base.HResult = hresult;
			base.Source = "GalbeRel.OsdmServer";
			base.HelpLink = "GalbeRel.OsdmObjects.chm";
		}

		/// <summary>
		/// Declared virtual with new, so it hides rather than overrides the base property. Both
		/// read and write the same stored value.
		/// </summary>
		public virtual int HResult
		{
			[Description("Gets the HRESULT for the Exception")]
			get
			{
				return base.HResult;
			}
			[Description("Sets the HRESULT on Exceptions")]
			private protected set
			{
				base.HResult = value;
			}
		}

		[Description("The error message that explains the reason for the exception, or an empty string.")]
		public override string Message => base.Message;

		public override string Source
		{
			[Description("The name of the application or the object that causes the error.")]
			get
			{
				return base.Source;
			}
			[Description("The name of the application or the object that causes the error.")]
			set
			{
				base.Source = value;
			}
		}

		[Description("A string that describes the contents of the call stack")]
		public override string StackTrace => base.StackTrace;

		[Description("A string representation of the current exception.")]
		public override string ToString()
		{
			return base.ToString();
		}
	}
}
