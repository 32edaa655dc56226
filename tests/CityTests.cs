/*
 * Checks the map scripts against small OpenStreetMap inputs. WorkingDirectory gives each test that
 * touches files an empty temporary folder holding Release/osm.exe and Map, and its Dispose puts
 * the previous folder and culture back. One test calls SceneChanger.ChangeScene and checks the
 * files the converter left. Another calls Floor's Awake and Start through PlayerTests.Call and
 * reads the plane's transform. A third writes converter-shaped XML by hand, runs Building.Start,
 * and checks the meshes, names, materials, floor and walls. The last calls Gaus with no files at
 * all.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CityTests
{
    // A map with one square building, 0.001° on a side at the bounds' corner, a road, and a
    // triangle whose first node is the northmost and eastmost.
    const string Map = @"<osm>
  <bounds minlat='55.7500' minlon='37.6000' maxlat='55.7540' maxlon='37.6060'/>
  <node id='1' lat='55.7500' lon='37.6000'/><node id='2' lat='55.7500' lon='37.6010'/>
  <node id='3' lat='55.7510' lon='37.6010'/><node id='4' lat='55.7510' lon='37.6000'/>
  <way id='10'><nd ref='1'/><nd ref='2'/><nd ref='3'/><nd ref='4'/><nd ref='1'/><tag k='building' v='yes'/></way>
  <way id='11'><nd ref='2'/><nd ref='3'/><tag k='highway' v='service'/></way>
  <node id='5' lat='55.7530' lon='37.6050'/><node id='6' lat='55.7520' lon='37.6045'/><node id='7' lat='55.7525' lon='37.6040'/>
  <way id='12'><nd ref='5'/><nd ref='6'/><nd ref='7'/><nd ref='5'/><tag k='building' v='yes'/><tag k='building:levels' v='2.5'/></way>
</osm>";

    // A working directory of the test's own, with the converter and Map in it, under a culture
    // whose decimal separator is a dot.
    sealed class WorkingDirectory : IDisposable
    {
        /// <summary>
        /// These are captured when the object is made, before the constructor changes either, so
        /// Dispose can restore them. The GUID name gives every instance a folder of its own, which
        /// is deleted whole afterwards.
        /// </summary>
        readonly string previous = Directory.GetCurrentDirectory();
        readonly CultureInfo culture = CultureInfo.CurrentCulture;
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public WorkingDirectory()
        {
            // Release is made inside the new folder and the converter is copied from beside the
            // test assembly. If osm.exe is not there, File.Copy throws and the test fails before
            // its body runs.
            Directory.CreateDirectory(Path.Combine(path, "Release"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "osm.exe"), Path.Combine(path, "Release", "osm.exe"));
            File.WriteAllText(Path.Combine(path, "map.osm"), Map);
            // The files above are written by full path first. The process then moves into the
            // folder, so relative paths, both in the tests and in the code they call, resolve
            // inside it.
            Directory.SetCurrentDirectory(path);
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// The folder is left and the culture restored before the delete, since Windows will not
        /// delete a process's current directory. Directory.Delete with true also removes everything
        /// the converter wrote.
        /// </summary>
        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            CultureInfo.CurrentCulture = culture;
            Directory.Delete(path, true);
        }
    }

    [Fact]
    public void ChangeSceneRunsTheConverterThenLoadsTheScene()
    {
        using (new WorkingDirectory())
        {
            SceneManager.LoadScene("menu");
            new GameObject().AddComponent<SceneChanger>().ChangeScene("map");

            Assert.Equal("map", SceneManager.GetActiveScene().name);
            // LoadScene made a new, empty map scene active, and the SceneChanger's object stays in
            // the menu scene made just above, so the root list is empty.
            Assert.Empty(SceneManager.GetActiveScene().GetRootGameObjects());
            // Way 10 is the one building checked and way 11 the road. Map has no relation, so
            // polygon holds only area.xml.
            foreach (string file in new[] { "building.xml", "building/10.xml", "building/area.xml", "polygon/area.xml", "highway/11.xml", "highway/area.xml" })
            {
                Assert.True(File.Exists(file), file);
            }
        }
    }

    [Fact]
    public void FloorWaitsForTheConverterAndCoversTheBuildings()
    {
        using (new WorkingDirectory())
        {
            // Floor is its own Fl here, and Awake runs before Start, as Unity orders them. Nothing
            // in this test writes the converter's files before Start runs.
            var plane = new GameObject();
            var floor = plane.AddComponent<Floor>();
            floor.Fl = plane;

            PlayerTests.Call(floor, "Awake");
            PlayerTests.Call(floor, "Start");

            // 0.001° is 111.13 m of latitude and, at 55.75°, 62.65 m of longitude; x is negated.
            PlayerTests.AssertNear(new Vector3(-166.702f, 0, 156.631f), plane.transform.position);
            // AssertNear's tolerance grows with size: for 433404.6 it is 433404.6 × 1e-5 + 1e-3,
            // about ±4.33, while for 0 it is ±0.001.
            PlayerTests.AssertNear(new Vector3(433404.6f, 0, 3142.611f), plane.transform.localScale);
        }
    }

    // nd elements for "lat,lon lat,lon ...", and tag elements for "k=v k=v ...".
    static string Nds(string nodes) => string.Concat(nodes.Split(' ').Select(node => $"<nd lat='{node.Split(',')[0]}' lon='{node.Split(',')[1]}'/>"));

    /// <summary>
    /// Both helpers write the shape the converter's files have, with nd carrying lat and lon and no
    /// ref. A value may hold no space, and for Tags only the text between the first and second '='
    /// becomes v.
    /// </summary>
    static string Tags(string tags) => string.Concat(tags.Split(' ').Select(tag => $"<tag k='{tag.Split('=')[0]}' v='{tag.Split('=')[1]}'/>"));

    [Fact]
    public void StartBuildsBuildingsRelationsRoadsFloorAndWalls()
    {
        using (new WorkingDirectory())
        {
            // The converter is not run in this test: its three folders are made and filled by
            // hand.
            foreach (string folder in new[] { "building", "polygon", "highway" })
            {
                Directory.CreateDirectory(folder);
            }
            // Building 1 is a closed square of five nodes with 4 levels and an address. Building 2
            // is a closed triangle of four nodes with 2.5 levels and no address.
            File.WriteAllText("building/1.xml", "<way id='1'>" + Nds("55.7510,37.6010 55.7510,37.6020 55.7515,37.6020 55.7515,37.6010 55.7510,37.6010")
                + Tags("building=yes building:levels=4 addr:street=Ленина addr:housenumber=7") + "</way>");
            File.WriteAllText("building/2.xml", "<way id='2'>" + Nds("55.7520,37.6010 55.7520,37.6015 55.7525,37.6015 55.7520,37.6010") + Tags("building=yes building:levels=2.5") + "</way>");
            // Relation 3 holds an outer ring of five nodes and an inner ring of four, each member
            // followed by its nodes as the converter writes them, then its address tags.
            File.WriteAllText("polygon/3.xml", "<relation id='3'><member type='way' ref='31' role='outer'/>"
                + Nds("55.7502,37.6000 55.7502,37.6005 55.7506,37.6005 55.7506,37.6000 55.7502,37.6000")
                + "<member type='way' ref='32' role='inner'/>" + Nds("55.7503,37.6002 55.7503,37.6003 55.7504,37.6003 55.7503,37.6002")
                + Tags("building=yes addr:street=Мира addr:housenumber=9") + "</relation>");
            // Roads 4 and 6 each sit in a root element, whose end tag follows the way's.
            File.WriteAllText("highway/4.xml", "<osm><way id='4'>" + Nds("55.7505,37.6030 55.7515,37.6040 55.7510,37.6050") + Tags("highway=primary lanes=2 name:ru=Садовая") + "</way></osm>");
            // Roads 5 and 6 carry no name tag; the assertions below find them as Тротуар and
            // Проезд.
            File.WriteAllText("highway/5.xml", "<way id='5'>" + Nds("55.7520,37.6010 55.7540,37.6020") + Tags("highway=footway") + "</way>");
            File.WriteAllText("highway/6.xml", "<osm><way id='6'>" + Nds("55.7525,37.6030 55.7530,37.6045") + Tags("highway=service") + "</way></osm>");
            // Written last, so that an unsorted listing may not put it last.
            foreach (string folder in new[] { "building", "polygon", "highway" })
            {
                File.WriteAllText(folder + "/area.xml", "<area bottom='55.7500' left='37.6000' top='55.7540' right='37.6060'/>");
            }
            // A fresh map scene, so the root objects read below are only those made from here on,
            // not those left by earlier tests.
            SceneManager.LoadScene("map");
            var map = new GameObject().AddComponent<Building>();
            map.Fl = new GameObject();
            map.wall_1 = new GameObject();
            map.wall_2 = new GameObject();
            map.wall_3 = new GameObject();
            map.wall_4 = new GameObject();
            map.materialBuilding = new Material();
            map.materialRoads = new Material();
            map.materialFootway = new Material();

            // Only Start is called, with no Awake, once all the files above exist.
            PlayerTests.Call(map, "Start");

            GameObject[] objects = SceneManager.GetActiveScene().GetRootGameObjects();
            // Objects are matched by name, and meshes with no vertices are dropped, since
            // MeshFilter.mesh hands out a new empty Mesh on its first read. A matched object with
            // no MeshFilter would throw here.
            Mesh[] Meshes(string name) => objects.Where(o => o.name == name).Select(o => o.GetComponent<MeshFilter>().mesh).Where(mesh => mesh.vertices.Length > 0).ToArray();
            // A building's object is named by house number and street, so 7 and Ленина give 7
            // Ленина. Building 2, with no address, is found as Здание.
            Mesh house = Meshes("7 Ленина").Single();
            Assert.Equal(10, house.vertices.Length);
            Assert.Equal(12, house.vertices.Max(v => v.y));
            Assert.Equal(9, Meshes("Здание").Single().vertices.Max(v => v.y));
            Assert.Equal(10, Meshes("9 Мира").Single().vertices.Length);

            // Садовая's three nodes give two meshes, one per segment. Distance measures 6 between
            // the first segment's first two vertices.
            Mesh[] road = Meshes("Садовая");
            Assert.Equal(2, road.Length);
            Assert.Equal(6, Distance(road[0].vertices[0], road[0].vertices[1]), 3);
            // Assert.Equal uses Equals here, which compares the three floats exactly rather than
            // within AssertNear's tolerance, so the second segment must start on the very point of
            // the first segment's third vertex.
            Assert.Equal(road[0].vertices[2], road[1].vertices[0]);
            Mesh footway = Meshes("Тротуар").Single();
            Assert.Equal(1.5, Distance(footway.vertices[0], footway.vertices[1]), 3);
            // Float equality is exact here, so the footway's y must be 0.11f to the bit.
            Assert.Equal(0.11f, footway.vertices[0].y);
            // Assert.Same compares references: the footway takes materialFootway, and the unnamed
            // service road takes materialRoads.
            Assert.Same(map.materialFootway, objects.Single(o => o.name == "Тротуар").GetComponent<Renderer>().material);
            Assert.Same(map.materialRoads, objects.Single(o => o.name == "Проезд").GetComponent<Renderer>().material);

            // The footway reaches the top, 444.54 m north of the bottom; the relation the left
            // edge, 375.91 m west of the right at 55.75°.
            PlayerTests.AssertNear(new Vector3(222.27f, 0, 187.957f), map.Fl.transform.position);
            PlayerTests.AssertNear(new Vector3(44.454f, 1, 37.591f), map.Fl.transform.localScale);
            // Each wall is centred on one side of that rectangle, 200 high with its centre at y
            // 100, and 1 thick. wall_1 and wall_3 lie on x 0 and x 444.54 and span 375.913; wall_2
            // and wall_4 lie on z 0 and z 375.913 and span 444.54.
            PlayerTests.AssertNear(new Vector3(0, 100, 187.957f), map.wall_1.transform.position);
            PlayerTests.AssertNear(new Vector3(375.913f, 200, 1), map.wall_1.transform.localScale);
            PlayerTests.AssertNear(new Vector3(222.27f, 100, 0), map.wall_2.transform.position);
            PlayerTests.AssertNear(new Vector3(444.54f, 200, 1), map.wall_2.transform.localScale);
            PlayerTests.AssertNear(new Vector3(444.54f, 100, 187.957f), map.wall_3.transform.position);
            PlayerTests.AssertNear(new Vector3(375.913f, 200, 1), map.wall_3.transform.localScale);
            PlayerTests.AssertNear(new Vector3(222.27f, 100, 375.913f), map.wall_4.transform.position);
            PlayerTests.AssertNear(new Vector3(444.54f, 200, 1), map.wall_4.transform.localScale);
        }
    }

    /// <summary>
    /// Distance is taken in the x–z plane only, so widths are measured flat whatever the vertices'
    /// heights.
    /// </summary>
    static double Distance(Vector3 a, Vector3 b) => Math.Sqrt(Math.Pow(a.x - b.x, 2) + Math.Pow(a.z - b.z, 2));

    [Fact]
    public void GausFindsWhereTwoCrossingLinesMeet()
    {
        // Gaus needs neither files nor Start, so no WorkingDirectory is used.
        var map = new GameObject().AddComponent<Building>();

        // z = x / 2 crosses x + z = 3 at (2, 1).
        Vector3 corner = map.Gaus(new Vector3(0, 0, 0), new Vector3(4, 0, 2), new Vector3(0, 0, 3), new Vector3(3, 0, 0));

        PlayerTests.AssertNear(new Vector3(2, 0, 1), corner);
        // z = 1 runs along x, and the first line's two z are equal.
        PlayerTests.AssertNear(new Vector3(2, 0, 1), map.Gaus(new Vector3(0, 0, 1), new Vector3(4, 0, 1), new Vector3(0, 0, 3), new Vector3(3, 0, 0)));
        // Lines running on in one line meet where the first ends.
        PlayerTests.AssertNear(new Vector3(4, 0, 2), map.Gaus(new Vector3(0, 0, 0), new Vector3(4, 0, 2), new Vector3(4, 0, 2), new Vector3(8, 0, 4)));
    }
}
