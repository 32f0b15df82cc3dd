/*
 * List of EnvironmentVariable pairs that adds nothing to List<T> but its own type name.
 */
using System.Collections.Generic;

using GalbeRel.AutomationCore.Utilities;

namespace GalbeRel.AutomationCore
{
    public class EnvironmentVariables : List<EnvironmentVariable>
    {
        public EnvironmentVariables()
        {
        }
    }
}
