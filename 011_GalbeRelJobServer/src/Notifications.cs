/*
 * Holds two optional notification strings, one for success and one for failure. Both are compared
 * and hashed without regard to letter case, and Clone copies them shallowly.
 */
using System;
using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.JobServer
{
	public class Notifications : ICloneable
	{
		private string onSuccess;
		private string onFailure;

		public Notifications()
		{
		}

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

		public object Clone()
		{
			return MemberwiseClone();
		}

		public override int GetHashCode()
		{
			// Lowercasing keeps the hash the same for strings that differ only in case, and null
			// counts as 0. Because of XOR, equal success and failure strings such as both "x" give
			// 0.
			int failureHash = onFailure != null ? onFailure.ToLower().GetHashCode() : 0;
			int successHash = onSuccess != null ? onSuccess.ToLower().GetHashCode() : 0;
			return failureHash ^ successHash;
		}

		public override bool Equals(object other)
		{
			if ((object)this == other) return true;
			Notifications notifications = other as Notifications;
			if (notifications == null) return false;
			if (!Strings.EqualsIgnoreCase(notifications.onSuccess, onSuccess)) return false;
			if (!Strings.EqualsIgnoreCase(notifications.onFailure, onFailure)) return false;
			return true;
		}
	}
}
