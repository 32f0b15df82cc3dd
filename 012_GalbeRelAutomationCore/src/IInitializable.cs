namespace GalbeRel.AutomationCore
{
    /// <summary>
    /// Implemented by objects that need to be initialized after construction.
    /// </summary>
    public interface IInitializable
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        void Initialize();
    }
}
