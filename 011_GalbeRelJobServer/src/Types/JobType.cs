using System;
using GalbeRel.AutomationCore.Logging;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer.Types
{
    /// <summary>
    /// Represents a job typestring. A job typestring is a list of components
    /// separated by ':' or '.'. With this type arbitrary tree structures can be 
    /// established (for back ward compatibility), which is also a common format used
    /// for navigation trees (in Windows Explorer for example).
    /// 
    /// Some default job/view types, pre defined in OSDM are
    /// 
    /// drafting              The object contains 2D drawings
    /// drafting:viewable     The object contains 2D viewables
    /// drafting:viewable:ea2 The object contains 2D viewables in e-drawings A.2 format
    /// drafting:me10l        The object contains 2D viewables in e-drawings B.0  format
    /// modeling              The object contains 3D models
    /// </summary>
    public class JobType
    {
        /// <summary>
        /// full keeps the untrimmed input, while the components come from the trimmed string.
        /// </summary>
        private JobType(String full, String[] components) 
        {
            this.full = full ;
            this.components = components ;
        }
        
        private string full ;
        private String[] components ;

        /// <summary>
        /// Creates job type.
        /// </summary>
        public static JobType CreateInstance(String typeString) 
        {
            if (typeString == null)
            {
                Logger.Error("Null typeString") ;
                // A null type string gives zero components, which IsBaseType never treats as a
                // base.
                return new JobType(null, new string[0]) ;
            }

            // For example "drafting:viewable.ea2" splits into three components; an empty string
            // gives one empty component.
            return new JobType(typeString, typeString.Trim().Split(new char[] { ':', '.' }));
        }

        /// <summary>
        /// Returns the number of components on the job type. 0 means empty 
        /// signature.
        /// </summary>
        public int ComponentCount
        {
            get { return components.Length; }
        }

        /// <summary>
        /// Returns a string representation of the job type. Typically used
        /// for persistance...
        /// </summary>
        public override string ToString()
        {
            return full ;
        }
        
        /// <summary>
        /// Returns true if 'otherType' contains all components as this type (possibly containing more).
        /// This method may be used to match a base type up against a more specific type.
        /// </summary>
        public bool IsBaseType(JobType otherType)
        {
            // We don't want empty types to accept everything (it would be tempting to base
            // job match up on empty types).
            if (ComponentCount == 0)
            {
                return false ;
            }

            // A base type needs at least as many components, with each leading component matched
            // ignoring case.
            if (otherType.ComponentCount < ComponentCount)
            {
                return false ;
            }

            for (int i = 0; i < ComponentCount; i++)
            {
                if (!Strings.EqualsIgnoreCase(this.components[i], otherType.components[i]))
                {
                    return false ;
                }
            }

            return true ;
        }
    }
}
