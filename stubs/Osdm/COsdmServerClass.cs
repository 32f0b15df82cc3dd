// Stand-in for the CAD system's COM class of its running application, which these machines lack:
// an application object of its own that answers the remoting port the host serves.
namespace GalbeRel.Osdm
{
	public class COsdmServerClass : Application
	{
	}
}
