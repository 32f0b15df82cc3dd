using System.Reflection;
using GalbeRel.Osdm;

[assembly:AssemblyVersion("16.0.0.0")]
namespace GalbeRel.Osdm
{
}
