namespace GalbeRel.AutomationCore.Communication
{
    /// <summary>
    /// API implemented by objects that want to read from a channel, such as InputChannels,
    /// and determine what to do next.
    /// </summary>
    public interface IChannelReader
    {
        /// <summary>
        /// Given an input channel reads the channel and performs an action.
        /// </summary>
        /// <param name="channel">The SenderChannel to be read from.</param>
        /// <returns>Whether to continue reading from this channel or not.</returns>
        bool Read(IChannel channel);
    }
}
