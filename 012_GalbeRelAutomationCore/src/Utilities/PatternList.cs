/*
 * A serializable list of regular-expression strings that RegExFilter uses for its Accept and Deny
 * lists.
 */
using System;
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.Utilities {
    [Serializable()]
    public class PatternList : List<String> {
        public PatternList() {
        }
    }
}
