/*
 * Delegate type for a parameterless bool-returning callback in the threading namespace.
 */
namespace GalbeRel.AutomationCore.Threading
{
    public delegate bool StopWaitingDelegate();
}
