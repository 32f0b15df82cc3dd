/*
 * An internal callback type that receives a raw CAPI_COMPONENT pointer; because of that pointer it
 * must be declared unsafe, and the project must allow unsafe code.
 */
using GalbeRel.Internal;

namespace GalbeRel.Osdm
{
    unsafe delegate void triggerComponentChangedDelegate(CAPI_COMPONENT* comp);
}
