/*
 * An internal callback type, since it has no access modifier, that takes a single name string and
 * returns nothing.
 */
namespace GalbeRel.Osdm
{
  delegate void acquireAddinHelperDelegate(string name);
}
