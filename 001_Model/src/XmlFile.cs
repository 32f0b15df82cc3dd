/*
 * Loads an XML file from a path and flattens its bom element into parameter, component and
 * change-notice collections. The constructor does all of the parsing: it reads the document,
 * merges top-level parameters and bom attributes into one dictionary, then maps component and
 * changenotice elements to model objects. Any exception leaves IsContentOk false and later
 * collections unset, so callers should check that flag first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace Model
{
    public class XmlFile
    {
        public string FileName { get; set; }
        public bool IsContentOk { get; set; }
        
        public List<Component> Components { get; set; }

        public List<ChangeNotice> ChangeNotices { get; set; }

        public Dictionary<string,string> Parameters { get; set; }


        public XmlFile(string xml)
        {
           
            // Only the last path segment is kept; the full path is used just for reading.
            FileName = Path.GetFileName(xml);
            XDocument data = null;
            try
            {
                using (XmlReader reader = XmlReader.Create(xml))
                {
                    data = XDocument.Load(reader);
                }

                var parent = data.Descendants("bom");
                // Names are lowercased and blank names skipped; a duplicate name after
                // lowercasing, or a missing name or value attribute, throws and lands in the
                // catch.
                Parameters = parent.Descendants("top").Elements("parameter").Where(a => !string.IsNullOrWhiteSpace(a.Attribute("name").Value)).ToDictionary(a => a.Attribute("name").Value.ToLower(), a => a.Attribute("value").Value);
                // Attributes keep their exact name and are added only when no parameter already
                // has that key, so a parameter named version wins over a version attribute.
                parent.Attributes().ToList().ForEach(a =>
                {                 
                    var key = a.Name.ToString();
                    if (!Parameters.ContainsKey(key))
                    {
                        Parameters.Add(key, a.Value.ToString());
                    }
                });

                // Each component needs name, qty and pos attributes or it throws; blank parameter
                // names are not skipped here, so two blank names collide.
                Components = parent.Descendants("top").Elements("component").Select(element =>
                {
                    var comp = new Component
                    {
                        Name = element.Attribute("name").Value.ToString(),
                        Quantity = element.Attribute("qty").Value.ToString(),
                        Position = element.Attribute("pos").Value.ToString(),
                        Parameters = element.Elements("parameter").ToDictionary(a => a.Attribute("name").Value.ToLower(), a => a.Attribute("value").Value)
                    };
                    return comp;
                }).ToList();


                // Change-notice parameters are filtered and lowercased like the top-level ones.
                ChangeNotices = parent.Descendants("top").Elements("changenotice").Select(element =>
                {
                    var comp = new ChangeNotice
                    {                       
                        Parameters = element.Elements("parameter").Where(a => !string.IsNullOrWhiteSpace(a.Attribute("name").Value)).ToDictionary(a => a.Attribute("name").Value.ToLower(), a => a.Attribute("value").Value)
                    };
                    return comp;
                }).ToList(); 

                // Set last, so true means every step above finished.
                IsContentOk = true;
            }
            catch (Exception ex)
            {
                // Any earlier failure, including a missing file or malformed XML, ends here.
                IsContentOk = false;
            }
        }
    }
}
