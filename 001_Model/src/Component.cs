/*
 * Describes one part read from XML: name, quantity and position as strings, plus named parameters.
 */
using System.Collections.Generic;

namespace Model
{
    public class Component
    {
        public string Name { get; set; }
        public string Quantity { get; set; }
        public string Position { get; set; }

        public Dictionary<string,string> Parameters { get; set; }
    }
}
