// Stand-in for System.AddIn.Contract of .NET Framework, which Mono lacks: the contract interface
// and the attributes that mark the pipeline's contracts and an add-in's qualification data.
using System;

namespace System.AddIn.Contract
{
	/// <summary>What every contract between the pipeline's segments derives from.</summary>
	public interface IContract
	{
	}
}

namespace System.AddIn.Pipeline
{
	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class AddInContractAttribute : Attribute
	{
	}

	/// <summary>A name and value that a pipeline segment or add-in declares about itself.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
	public sealed class QualificationDataAttribute : Attribute
	{
		public QualificationDataAttribute(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }
	}
}
