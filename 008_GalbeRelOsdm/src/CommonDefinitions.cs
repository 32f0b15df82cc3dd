using System.Reflection;
using GalbeRel.Osdm;
using GalbeRel.Osdm.OsdmServer;

[assembly:AssemblyVersion("16.0.0.0")]
namespace GalbeRel.Osdm
{
}
