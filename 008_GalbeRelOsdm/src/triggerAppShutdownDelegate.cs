/*
 * An internal callback type with no arguments and no result.
 */
namespace GalbeRel.Osdm
{
    delegate void triggerAppShutdownDelegate();
}
