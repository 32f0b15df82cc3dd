/*
 * Serializable list of regular expression strings for RegExFilter's accept and deny lists.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Utilities
{

    [Serializable()]
    public class PatternList : List<string>
    {
        public PatternList()
        {
        }
    }

}
