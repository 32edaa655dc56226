// Stand-in for the converter Release\osm.exe, not the converter itself. It reads map.osm, an
// OpenStreetMap XML export, from the working directory and writes there what the scripts read:
// building/, polygon/ and highway/, each with area.xml (the bounds) and a file per object named
// by its id, and building.xml with the area and every building way. Coordinates are copied as
// written in map.osm.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

static class Program
{
    static Dictionary<string, XElement> nodes;

    static void Main()
    {
        XElement osm = XElement.Load("map.osm");
        XElement bounds = osm.Element("bounds");
        var area = new XElement("area",
            new XAttribute("bottom", bounds.Attribute("minlat").Value),
            new XAttribute("left", bounds.Attribute("minlon").Value),
            new XAttribute("top", bounds.Attribute("maxlat").Value),
            new XAttribute("right", bounds.Attribute("maxlon").Value));
        nodes = osm.Elements("node").ToDictionary(node => node.Attribute("id").Value);
        Dictionary<string, XElement> ways = osm.Elements("way").ToDictionary(way => way.Attribute("id").Value);

        foreach (string folder in new[] { "building", "polygon", "highway" })
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            area.Save(Path.Combine(folder, "area.xml"));
        }

        List<XElement> buildings = ways.Values.Where(way => HasTag(way, "building")).Select(Way).ToList();
        foreach (XElement building in buildings)
        {
            Save("building", building);
        }
        foreach (XElement relation in osm.Elements("relation").Where(relation => HasTag(relation, "building")))
        {
            Save("polygon", new XElement("relation", relation.Attribute("id"),
                relation.Elements("member").Where(member => member.Attribute("type").Value == "way").Select(member => new object[]
                {
                    new XElement("member", member.Attribute("type"), member.Attribute("ref"), member.Attribute("role")),
                    ways.TryGetValue(member.Attribute("ref").Value, out XElement way) ? Nds(way) : null
                }),
                relation.Elements("tag")));
        }
        foreach (XElement road in ways.Values.Where(way => HasTag(way, "highway")).Select(Way).Where(way => way.Elements("nd").Count() >= 2))
        {
            Save("highway", road);
        }
        new XElement("osm", area, buildings).Save("building.xml");
    }

    static bool HasTag(XElement element, string key) => element.Elements("tag").Any(tag => tag.Attribute("k").Value == key);

    // The way element carries its id alone: the scripts parse every attribute of it as an int.
    static XElement Way(XElement way) => new XElement("way", way.Attribute("id"), Nds(way), way.Elements("tag"));

    // The way's nodes in order, those the export holds; a closed way repeats its first node last.
    static IEnumerable<XElement> Nds(XElement way) =>
        from nd in way.Elements("nd")
        where nodes.ContainsKey(nd.Attribute("ref").Value)
        let node = nodes[nd.Attribute("ref").Value]
        select new XElement("nd", node.Attribute("lat"), node.Attribute("lon"));

    static void Save(string folder, XElement element) => element.Save(Path.Combine(folder, element.Attribute("id").Value + ".xml"));
}
