using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System;
using Microsoft.Win32;
using System.Security;

using GalbeRel.Internal;

namespace GalbeRel.Osdm {
	/// <summary>
	/// Derives from MarshalByRefObject so an instance can be called through a remoting proxy from
	/// another application domain or process.
	/// </summary>
	public class AddinCompiler : MarshalByRefObject
	{
		public 			AddinCompiler()
		{
		}

		/// <summary>
		/// Compiles the add-in's source file against GalbeRel.Osdm, in the language its extension
		/// names, and returns an instance of the first class in it that implements IOsdmAddin.
		/// Compiler errors are raised with the compiler's messages.
		/// </summary>
		public			object CompileAndLoadAddin(string filename)
		{
			// The language comes from the file extension: ".cs" selects C# and ".vb" Visual Basic.
			// An extension that no provider claims makes the lookup throw before anything is
			// compiled.
			System.CodeDom.Compiler.CodeDomProvider provider = System.CodeDom.Compiler.CodeDomProvider.CreateProvider(
				System.CodeDom.Compiler.CodeDomProvider.GetLanguageFromExtension(System.IO.Path.GetExtension(filename)));
			System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();
			parameters.GenerateInMemory = true;
			parameters.ReferencedAssemblies.Add("System.dll");
			// Referencing this assembly's own file lets the add-in source use IOsdmAddin and the
			// other GalbeRel.Osdm types.
			parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetExecutingAssembly().Location);

			System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromFile(parameters, filename);
			if (results.Errors.HasErrors)
			{
				System.Text.StringBuilder messages = new System.Text.StringBuilder();
				foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
				{
					messages.AppendLine(error.ToString());
				}
				throw new LoadAddinException((int) CAPI_RESULT.CAPI_LOAD_ADDIN, messages.ToString());
			}

			// Only the first concrete IOsdmAddin type is instantiated and any others are ignored.
			// Null comes back when there is none.
			foreach (Type type in results.CompiledAssembly.GetTypes())
			{
				if (typeof(IOsdmAddin).IsAssignableFrom(type) && !type.IsAbstract)
				{
					return Activator.CreateInstance(type);
				}
			}
			return null;
		}
	}// class AddinCompiler ends
}
