/*
 * Holds two notification strings, one for success and one for failure, with value equality that
 * ignores letter case and a matching hash code. Instances can be cloned.
 */
using System;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer
{
	public class Notifications : ICloneable
	{
		private string onSuccess;
		private string onFailure;



		#region construction
		public Notifications()
		{
		}
		#endregion



		#region public properties
		public string OnSuccess
		{
			get { return onSuccess; }
			set { onSuccess = value; }
		}

		public string OnFailure
		{
			get { return onFailure; }
			set { onFailure = value; }
		}
		#endregion



		#region ICloneable implementation
		/// <summary>
		/// A shallow copy is enough here: both fields are immutable strings, so the clone and the
		/// original cannot change each other.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
		#endregion

		
		#region object overrides
		/// <summary>
		/// Lower-cases both values so strings differing only in case hash alike, matching Equals.
		/// Null counts as 0. Because of the XOR, equal values cancel: onSuccess "x" and onFailure
		/// "x" give 0, and swapping the two values gives the same hash.
		/// </summary>
		public override int GetHashCode()
        {
			int f = this.onFailure != null ? this.onFailure.ToLower().GetHashCode() : 0;
			int s = this.onSuccess != null ? this.onSuccess.ToLower().GetHashCode() : 0;
			return f ^ s;
        }
		
		/// <summary>
		/// Reference identity is checked first; a null or non-Notifications argument fails the cast
		/// and returns false.
		/// </summary>
		public override bool Equals(object other)
		{
			if (this == other)
				return true; // standard test
			
			Notifications otherObject = other as Notifications;
			if(otherObject == null)
				return false;
			
			if (!Strings.EqualsIgnoreCase(otherObject.onSuccess, onSuccess))
				return false;
			
			if (!Strings.EqualsIgnoreCase(otherObject.onFailure, onFailure))
				return false;

			return true;
		}
		#endregion
	}

}
