using GalbeRel.AutomationCore.Collections;
using GalbeRel.AutomationCore.Lifecycle;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore
{
    public interface IApplicationInfoProvider
    {
        // return an application info with the desired application info
        ApplicationInfo GetApplicationInfo();
    }

    public interface IInitializable
    {
        void Initialize();
    }
}
