using System;
using System.Xml;
using System.Globalization;

namespace com.GalbeRel.u3d.pdf
{
    /// <summary>
    /// Common 3D vector representation
    /// </summary>
    public class Vector3
    {
        public double x;
        public double y;
        public double z;

        /// <summary>
        /// Initialize vector based on XML node
        /// </summary>
        /// <param name="node">Node containing x,y,z attributes</param>
        public Vector3(XmlNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            // All three attributes are required; a missing or unparsable one throws, so a vector
            // is never left partly filled.
            x = extractDoubleAttribute(node, "x");
            y = extractDoubleAttribute(node, "y");
            z = extractDoubleAttribute(node, "z");
        }

        /// <summary>
        /// Extracts a doubles value from the attribute of a XML node
        /// </summary>
        /// <param name="node">node to query</param>
        /// <param name="attribute">name of attribute</param>
        /// <returns>double value</returns>
        static double extractDoubleAttribute(XmlNode node, String attribute)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            if (attribute == null)
                throw new ArgumentNullException("attribute");

            XmlAttribute attr = node.Attributes[attribute];
            if (attr == null)
                throw new Exception("Vector node has no \"" + 
                    attribute + "\" attribute\n" + 
                    node.OuterXml);
            String attrValue = attr.Value;
            try
            {
                // Invariant culture keeps "1.5" reading as one and a half on machines whose locale
                // uses a comma as the decimal separator.
                return Double.Parse(attrValue,CultureInfo.InvariantCulture);
            }
            catch (Exception exp)
            {
                // The inner parse exception is kept as the cause, and the node's XML is added so
                // the bad input can be found.
                throw new Exception("Could not parse \"" + 
                    attribute + "\" attribute \n" + 
                    node.OuterXml, exp);
            }
        }

        /// <summary>
        /// Graphics systems may flip a sign. We need an inplace method 
        /// to flip signs in place.
        /// </summary>
        /// <returns></returns>
        public Vector3 inverseInPlace()
        {
            // Mutates this instance, so any other holder of the same reference sees the flipped
            // signs too.
            x = -x;
            y = -y;
            z = -z;

            // Returns itself so the call can be chained or used inline.
            return this;
        }
    }
}
