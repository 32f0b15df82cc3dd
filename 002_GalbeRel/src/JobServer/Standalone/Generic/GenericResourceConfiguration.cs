/*
 * Resource configuration of type "Generic" that reports itself available on every check, with no
 * condition tested.
 */
using System;
using GalbeRel.JobServer.Standalone;
using GalbeRel.AutomationCore.Collections;

namespace GalbeRel.JobServer.Standalone.Generic
{
    [Serializable]
    public class GenericResourceConfiguration : ResourceConfiguration
    {
        public static readonly string RESOURCE_TYPE = "Generic";

        public GenericResourceConfiguration() 
            : base(RESOURCE_TYPE, 5)
        {
        }

        public override bool IsResourceAvailable()
        {
            return true;
        }
    }
}
