using System;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// Represents the type of a job as a three-component type.
    /// First component: the application this job is related to. No ':' allowed. (Modeling, Part Libraries, etc.)
    /// Second component: a render or export format of the application. (HCG, .src, .sab, etc.)
    /// Third component: a rendering backengine or exporting program. (unigraphics, acsi2scf.exe, etc.)
    /// </summary>
    public class JobType
    {
        /// <summary>
        /// The full string representing the type including the separator character ('.' or ':').
        /// For example: "Modeling:HCG:unigraphics"
        /// </summary>
        private string full;

        /// <summary>
        /// A list of components where the last one may have been removed (-> no separator, just one component).
        /// For example: { "Modeling" , "HCG" }
        /// </summary>
        private string[] components;

        /// <summary>
        /// Keeps the original string for ToString, while the components come from the trimmed form.
        /// </summary>
        private JobType(string full, string[] components)
        {
            this.full = full;
            this.components = components;
        }

        /// <summary>
        /// A null string gives a type with no components, which is never a base type. Both ':' and
        /// '.' separate, so "Modeling.HCG" and "Modeling:HCG" split the same way.
        /// </summary>
        public static JobType CreateInstance(string typeString)
        {
            if (typeString == null)
            {
                Logger.Error("Null typeString");
                return new JobType(null, new string[0]);
            }
            return new JobType(typeString, typeString.Trim().Split(new char[] { ':', '.' }));
        }

        public int ComponentCount
        {
            get { return components.Length; }
        }

        public override string ToString()
        {
            return full;
        }

        /// <summary>
        /// Checks if the given type is a sub-part of this one and therefore of a more specific purpose.
        /// For example: "Modeling" is a base type of "Modeling:HCG:unigraphics".
        /// </summary>
        public bool IsBaseType(JobType otherType)
        {
            // An empty type matches nothing, so a null type string never acts as a wildcard.
            if (ComponentCount == 0)
            {
                return false;
            }
            // A more specific type cannot be the base of a shorter one. For example,
            // "Modeling:HCG" is not a base of "Modeling".
            if (otherType.ComponentCount < ComponentCount)
            {
                return false;
            }
            for (int idx = 0; idx < ComponentCount; idx++)
            {
                // Components are compared case-insensitively, position by position.
                if (!Strings.EqualsIgnoreCase(components[idx], otherType.components[idx]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
