using System;

namespace GalbeRel.Osdm
{
    /// <summary>
    /// Service that raises drop events for an add-in.
    /// </summary>
    public interface IOsdmDropEventService
    {
        /// <summary>
        /// This event is raised any time the user drops something.
        /// </summary>
        event OsdmDropEventHandler Drop;
        /// <summary>
        /// Delegate called when the user drops something.
        /// </summary>
        public delegate void OsdmDropEventHandler(object sender, OsdmDropEventArgs e);
    }
}
