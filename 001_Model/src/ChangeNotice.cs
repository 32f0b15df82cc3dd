/*
 * Holds one change notice as lowercased parameter names mapped to values.
 */
using System.Collections.Generic;

namespace Model
{
    public class ChangeNotice
    {
        public Dictionary<string, string> Parameters { get; set; }
    }
}
