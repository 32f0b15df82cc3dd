using GalbeRel.Internal;
using GalbeRel.Osdm;

internal partial class Module1
{
	/// <summary>
	/// Wraps the viewports of a native viewport array. Each wrapper takes a reference of its own,
	/// so the array may release its references and be deleted afterwards.
	/// </summary>
	internal static unsafe ViewportArray WrapViewportArray(CAPI_VIEWPORT_ARRAY* viewports)
	{
		Viewport[] wrapped = new Viewport[CAPI_VIEWPORT_ARRAY.size(viewports)];
		for (int i = 0; i < wrapped.Length; i++)
		{
			CAPI_VIEWPORT* viewport = CAPI_VIEWPORT_ARRAY.at(viewports, i);
			CAPI_AddReference((CAPI_BASE_REFCOUNT*)viewport);
			wrapped[i] = UniqueBase.createObject((CAPI_UNIQUE_BASE*)viewport) as Viewport;
		}
		return new ViewportArray(wrapped);
	}
}
