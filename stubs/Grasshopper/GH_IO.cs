// Stand-in for Grasshopper's serialization (GH_IO), which no registry serves, written from the
// plug-in's calls. See README.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    /// <summary>A named set of items that travels as XML text; its callers store drawing colours.</summary>
    public class GH_LooseChunk
    {
        readonly Dictionary<string, Color> _colours = new Dictionary<string, Color>();

        public GH_LooseChunk(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void SetDrawingColor(string itemName, Color colour) => _colours[itemName] = colour;

        public Color GetDrawingColor(string itemName) => _colours[itemName];

        public bool ItemExists(string itemName) => _colours.ContainsKey(itemName);

        public string Serialize_Xml()
        {
            return new XElement("chunk", new XAttribute("name", Name),
                _colours.Select(i => new XElement("item", new XAttribute("name", i.Key), i.Value.ToArgb()))).ToString();
        }

        public void Deserialize_Xml(string xml)
        {
            foreach (XElement item in XElement.Parse(xml).Elements("item"))
                _colours[(string)item.Attribute("name")] = Color.FromArgb((int)item);
        }
    }
}
