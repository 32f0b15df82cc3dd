/*
 * Keeps named attribute templates in one process-wide Hashtable keyed by definition name. Each
 * template holds an ordered list of parameter names and types. _getDefinitionHelper with mayCreate
 * true creates entries, and Attribute.InqDefinition looks them up with false. CreateInstance adds
 * a persistent attribute to an entity and stamps it with the definition name in a reserved
 * parameter. It then adds one parameter per defined key, in order, and registers the attribute in
 * the entity's managed list so FindAttribute can find it. A definition has no native partner of
 * its own.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using GalbeRel.Internal;
using vc.cppcli.attributes.ag;
namespace GalbeRel.Osdm
{
	[Guid("4EF3E081-18A1-42ac-9568-B2A1785B9BB8")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[Description("Template for creating new attributes.")]
	public partial class AttributeDefinition : GalbeRel.Osdm.Base, GalbeRel.Osdm.IAttributeDefinition
	{
		/// <summary>
		/// One entry of a definition, holding a key name and its declared value type.
		/// </summary>
		private class ParameterDefinition
		{
			public string paramName;

			public AttributeParameterType paramType;

			public ParameterDefinition(string n, AttributeParameterType t)
			{
				paramName = n;
				paramType = t;
			}
		}

		public string _DefinitionName;

		public ArrayList _paramDef;

		/// <summary>
		/// Maps a definition name to its single AttributeDefinition, so two lookups of the same
		/// name return the same object. FindAttribute depends on that when it compares definitions
		/// by reference.
		/// </summary>
		public static Hashtable _s_definitions;

		/// <summary>
		/// Passes a null partner. Any call that reached Base.getPartner on a definition would raise
		/// the "NULL partner" error.
		/// </summary>
		private unsafe AttributeDefinition()
			: base((GalbeRel.Internal.CAPI_BASE*)0L)
		{
			_paramDef = new ArrayList();
		}

		static AttributeDefinition()
		{
			GalbeRel.Osdm.AttributeDefinition._s_definitions = new Hashtable();
		}

		/// <summary>
		/// Returns the registered definition, or creates and stores one only when mayCreate is
		/// true. Example: ("Tag", true) creates and stores Tag, a later ("Tag", false) returns that
		/// same object, and ("Other", false) returns null. A null name makes Hashtable throw
		/// ArgumentNullException.
		/// </summary>
		internal static GalbeRel.Osdm.AttributeDefinition _getDefinitionHelper(string definitionName, [MarshalAs(UnmanagedType.U1)] bool mayCreate)
		{
			GalbeRel.Osdm.AttributeDefinition attributeDefinition = null;
			if (!GalbeRel.Osdm.AttributeDefinition._s_definitions.ContainsKey((object)definitionName))
			{
				if (mayCreate)
				{
					attributeDefinition = new GalbeRel.Osdm.AttributeDefinition();
					attributeDefinition._DefinitionName = definitionName;
					GalbeRel.Osdm.AttributeDefinition._s_definitions.Add((object)definitionName, (object)attributeDefinition);
				}
			}
			else
			{
				attributeDefinition = GalbeRel.Osdm.AttributeDefinition._s_definitions[(object)definitionName] as GalbeRel.Osdm.AttributeDefinition;
			}
			return attributeDefinition;
		}

		[Description("Add a parameter to the attribute definition.")]
		public virtual void AddParameter(string paramName, AttributeParameterType paramType)
		{
			GalbeRel.Osdm.AttributeDefinition.ParameterDefinition item = new GalbeRel.Osdm.AttributeDefinition.ParameterDefinition(paramName, paramType);
			_paramDef.Add((object)item);
			System.GC.KeepAlive(this);
		}

		[Description("Complete an attribute definition and register it.")]
		public virtual void Register()
		{
		}

		[Description("Create a new IAttribute instance from this definition.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual IAttribute CreateIInstance(object owner, string attributeName)
		{
			// owner must be an Entity. Any other object turns into null before CreateInstance uses
			// it.
			return CreateInstance(owner as GalbeRel.Osdm.Entity, attributeName);
		}

		[Description("Create a new Attribute instance from this definition.")]
		public virtual GalbeRel.Osdm.Attribute CreateInstance(GalbeRel.Osdm.Entity owner, string attributeName)
		{
			// The definition's name goes into the reserved parameter that InqDefinition reads.
			GalbeRel.Osdm.Attribute attribute = owner.AddAttribute(attributeName);
			attribute.AddParameter("API_AttributeDefinition").SetStringValue(_DefinitionName);
			// Adds the defined keys in the order they were added to the definition, and leaves
			// their values unset.
			for (int i = 0; i < _paramDef.Count; i++)
			{
				attribute.AddParameter(((GalbeRel.Osdm.AttributeDefinition.ParameterDefinition)_paramDef[i]).paramName);
			}
			// Adds the attribute to the entity's managed list, which FindAttribute searches.
			owner._registerSwAttribute(attribute);
			System.GC.KeepAlive(this);
			return attribute;
		}
	}
}
