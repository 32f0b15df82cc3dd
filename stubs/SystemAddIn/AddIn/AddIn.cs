// Stand-in for System.AddIn of .NET Framework, which Mono lacks: the pipeline's attributes and
// base classes, and the add-in store. The store finds the pipeline's segments by reflection in the
// folders below the pipeline root (AddInSideAdapters, HostSideAdapters, Contracts, AddInViews) and
// the add-ins in the folders below each add-in root, and activates an add-in in the current
// AppDomain: add-in, add-in side adapter (its contract), host side adapter (the host's view).
using System.AddIn.Contract;
using System.AddIn.Hosting;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddInAttribute : Attribute
	{
		public AddInAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}

namespace System.AddIn.Pipeline
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class HostAdapterAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddInAdapterAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class AddInBaseAttribute : Attribute
	{
	}

	public abstract class ContractBase : MarshalByRefObject, IContract
	{
	}

	/// <summary>Holds a contract while its adapter uses it.</summary>
	public class ContractHandle : IDisposable
	{
		public ContractHandle(IContract contract)
		{
			Contract = contract;
		}

		public IContract Contract { get; private set; }

		public void Dispose()
		{
			Contract = null;
		}
	}
}

namespace System.AddIn.Hosting
{
	public enum AddInSegmentType
	{
		AddIn = 5
	}

	public static class AddInStore
	{
		private static readonly string[] segmentFolders = { "Contracts", "AddInViews", "AddInSideAdapters", "HostSideAdapters" };
		private static readonly Dictionary<string, Assembly> loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

		static AddInStore()
		{
			// The segments refer to each other by name; they are found among those loaded here.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
			{
				Assembly assembly;
				lock (loaded) return loaded.TryGetValue(new AssemblyName(args.Name).Name, out assembly) ? assembly : null;
			};
		}

		internal static Assembly Load(string file)
		{
			lock (loaded)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				Assembly assembly;
				if (!loaded.TryGetValue(name, out assembly))
				{
					assembly = Assembly.LoadFrom(file);
					loaded[name] = assembly;
				}
				return assembly;
			}
		}

		private static IEnumerable<string> Assemblies(string folder)
		{
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.dll") : new string[0];
		}

		/// <summary>Loads the pipeline's segments; a missing segment folder is a warning.</summary>
		public static string[] Update(string pipelineRootFolderPath)
		{
			var warnings = new List<string>();
			foreach (string folder in segmentFolders)
			{
				string path = Path.Combine(pipelineRootFolderPath, folder);
				if (!Directory.Exists(path)) warnings.Add("No segment folder " + path);
				foreach (string file in Assemblies(path)) Load(file);
			}
			return warnings.ToArray();
		}

		/// <summary>Loads the add-ins in the folders below the add-in root.</summary>
		public static string[] UpdateAddIns(string addInsFolderPath)
		{
			if (!Directory.Exists(addInsFolderPath)) return new[] { "No add-in folder " + addInsFolderPath };
			foreach (string folder in Directory.GetDirectories(addInsFolderPath))
			{
				foreach (string file in Assemblies(folder)) Load(file);
			}
			return new string[0];
		}

		/// <summary>
		/// The add-ins in the folders below the pipeline root's AddIns folder and below the add-in
		/// roots, to be activated as that host view; the pipeline's segments are those Update loaded.
		/// </summary>
		public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath, params string[] addInFolderPaths)
		{
			var roots = new List<string>(addInFolderPaths ?? new string[0]) { Path.Combine(pipelineRootFolderPath, "AddIns") };
			var tokens = new Collection<AddInToken>();
			foreach (string root in roots.Where(Directory.Exists))
			{
				foreach (string file in Directory.GetDirectories(root).SelectMany(Assemblies))
				{
					foreach (Type type in Load(file).GetTypes().Where(t => t.IsDefined(typeof(AddInAttribute), false)))
					{
						tokens.Add(new AddInToken(type, hostViewOfAddIn, pipelineRootFolderPath));
					}
				}
			}
			return tokens;
		}
	}

	public sealed class AddInToken
	{
		private readonly Type addIn;
		private readonly Type hostView;
		private readonly string pipelineRoot;

		internal AddInToken(Type addIn, Type hostView, string pipelineRoot)
		{
			this.addIn = addIn;
			this.hostView = hostView;
			this.pipelineRoot = pipelineRoot;
			var addInData = new Dictionary<string, string>();
			foreach (QualificationDataAttribute data in addIn.GetCustomAttributes(typeof(QualificationDataAttribute), false))
			{
				addInData[data.Name] = data.Value;
			}
			var qualification = new Dictionary<AddInSegmentType, IDictionary<string, string>>();
			qualification[AddInSegmentType.AddIn] = addInData;
			QualificationData = qualification;
		}

		/// <summary>Whether activation in the host's own AppDomain connects the segments directly; this store always does.</summary>
		public static bool EnableDirectConnect { get; set; }

		public string AddInFullName { get { return addIn.FullName; } }

		public IDictionary<AddInSegmentType, IDictionary<string, string>> QualificationData { get; private set; }

		/// <summary>Activates the add-in in the current AppDomain and hands back the host's view of it.</summary>
		public T Activate<T>(AppDomain target)
		{
			object addInObject = Activator.CreateInstance(addIn);
			object contract = Adapt(Path.Combine(pipelineRoot, "AddInSideAdapters"), typeof(AddInAdapterAttribute), addInObject, typeof(IContract));
			return (T)Adapt(Path.Combine(pipelineRoot, "HostSideAdapters"), typeof(HostAdapterAttribute), contract, hostView);
		}

		/// <summary>An instance of the folder's adapter that takes the segment and is of the wanted type.</summary>
		private static object Adapt(string folder, Type marker, object segment, Type wanted)
		{
			foreach (string file in Directory.GetFiles(folder, "*.dll"))
			{
				foreach (Type type in AddInStore.Load(file).GetTypes().Where(t => t.IsDefined(marker, false) && wanted.IsAssignableFrom(t)))
				{
					ConstructorInfo constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(segment));
					if (constructor != null) return constructor.Invoke(new[] { segment });
				}
			}
			throw new InvalidOperationException("No " + marker.Name + " in " + folder + " takes " + segment.GetType().FullName);
		}
	}
}
