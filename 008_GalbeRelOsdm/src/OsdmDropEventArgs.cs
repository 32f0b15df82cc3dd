using System;

namespace GalbeRel.Osdm
{
	/// <summary>
	/// Event arguments for the Drop Event
	/// </summary>
	public class OsdmDropEventArgs : EventArgs
	{
		/// <summary>
		/// A Selection item
		/// </summary>
		public ISelectionItem Item;
		/// <summary>
		/// The dir filelocation for the line item.
		/// </summary>
		public System.Uri DataLocation;
		/// <param name="item">An OSDM Selection item</param>
		public OsdmDropEventArgs(ISelectionItem item, System.Uri dataLocation)
		{
			// Both values are stored as given, with no null check.
			Item = item;
			DataLocation = dataLocation;
		}
	}
}
