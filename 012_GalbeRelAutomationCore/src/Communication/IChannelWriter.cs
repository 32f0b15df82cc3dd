namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// API implemented by objects that want to write to a channel, such as 
    /// output streams.
    /// </summary>
    public interface IChannelWriter
    {
        /// <summary>
        /// Given a channel writes to the channel and performs an action.
        /// </summary>
        /// <param name="channel">The channel to be written to.</param>
        /// <returns>Whether to continue writing to this channel or not.</returns>
        bool Write(IChannel channel);
    }
}
