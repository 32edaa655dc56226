/*
 * Builds a 3D city scene from map XML files once the scene named map is active: building walls
 * from files in the building and polygon folders, road and footway strips from the highway folder,
 * then a floor and four walls sized to everything read. Each file is read with an XmlTextReader,
 * its points turned from degrees into metres against the area's bottom and right values, and each
 * way or relation becomes its own GameObject through CreateCube or CreateLine. While parsing,
 * Buildings and Highway widen the shared maxX, minX, maxZ and minZ fields, so Start places the
 * floor and walls only after all three parsing calls have run. Gaus finds the mitred corners where
 * road segments meet, and Update quits on Escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.IO;
using UnityEngine;

/// <summary>
/// Unity runs Start and Update on this component; the public fields are set in the inspector, and
/// the materials and texture are handed to every mesh object made here.
/// </summary>
public class Building : MonoBehaviour
{
    //Все точки области XML файла
    public double maxX;
    /// <summary>
    /// The extents hold, in metres, X as the distance north of the area's bottom latitude and Z as
    /// the distance east of its right longitude, before Z is negated for the scene. They start from
    /// their inspector values and only ever widen, as each building and road point is compared with
    /// them.
    /// </summary>
    public double minX;
    public double maxZ;
    public double minZ;

    /// <summary>
    /// Fl is the floor and wall_1 to wall_4 the four sides; Start moves, scales and turns them, so
    /// their own meshes decide how those numbers fit the area.
    /// </summary>
    public GameObject Fl;
    public GameObject wall_1;
    public GameObject wall_2;
    public GameObject wall_3;
    public GameObject wall_4;

    /// <summary>
    /// materialRoads and materialFootway are picked by name in CreateLine; TextureRoad goes to
    /// buildings and roads alike.
    /// </summary>
    public Material materialBuilding;
    public Material materialRoads;
    public Material materialFootway;
    public Texture TextureRoad;

    // Start is called before the first frame update
    void Start()
    {
        //Чтобы сцена успела загрузиться
        do { } while (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "map");

        // Both building calls and Highway must run before the floor and walls below, since they
        // fill the extents those use. The way files are read before the relation files, and each
        // call creates its objects as it reads.
        Buildings("way");
        Buildings("relation");

        Highway();

        //Пол
        Fl.transform.localPosition = new Vector3(Convert.ToSingle((maxX + minX) / 2), 0, Convert.ToSingle(-(maxZ + minZ) / 2));
        // The extents are divided by 10, so the floor covers the area only if Fl's mesh is 10
        // units across at scale 1. Example: X from -20 to 480 gives an X scale of 50 and a centre
        // of 230.
        Fl.transform.localScale = new Vector3(Convert.ToSingle((maxX - minX) / 10), 1, Convert.ToSingle((maxZ - minZ) / 10));
        //Стены
        wall_1.transform.localPosition = new Vector3(Convert.ToSingle(minX), 100, Convert.ToSingle(-(maxZ + minZ) / 2));
        // Each wall is scaled 200 high and set at height 100, so a mesh one unit tall centred on
        // its origin spans heights 0 to 200; its width is the length of the edge it stands on.
        wall_1.transform.localScale = new Vector3(Convert.ToSingle(maxZ - minZ), 200, 1);
        // The four walls are turned by 270, 180, 90 and 0 degrees about Y, one per edge of the
        // area.
        wall_1.transform.localRotation = Quaternion.Euler(0, 270, 0);

        // wall_2 and wall_4 stand on the -maxZ and -minZ edges because scene Z is the negated east
        // distance; wall_1 and wall_3 stand on minX and maxX.
        wall_2.transform.localPosition = new Vector3(Convert.ToSingle((maxX+minX)/2), 100, Convert.ToSingle(-maxZ));
        wall_2.transform.localScale = new Vector3(Convert.ToSingle(maxX - minX), 200, 1);
        wall_2.transform.localRotation = Quaternion.Euler(0, 180, 0);

        wall_3.transform.localPosition = new Vector3(Convert.ToSingle(maxX), 100, Convert.ToSingle(-(maxZ + minZ) / 2));
        wall_3.transform.localScale = new Vector3(Convert.ToSingle(maxZ - minZ), 200, 1);
        wall_3.transform.localRotation = Quaternion.Euler(0, 90, 0);

        wall_4.transform.localPosition = new Vector3(Convert.ToSingle((maxX + minX) / 2), 100, Convert.ToSingle(-minZ));
        wall_4.transform.localScale = new Vector3(Convert.ToSingle(maxX - minX), 200, 1);
        wall_4.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Reads every building file of one kind and makes a wall mesh object per way or relation. type
    /// "way" reads the building folder and takes every nd point; "relation" reads the polygon
    /// folder and takes only nd points after a member whose role is outer. Any other type string
    /// reads no building files. The origin comes from building\area.xml in both cases, and the
    /// extents are widened with every point read.
    /// </summary>
    private void Buildings(string type)
    {
        string[] myFiles = new string[] { };
        if (type.Equals("relation"))
        {
            myFiles = Directory.GetFiles("polygon");
        }
        else if (type.Equals("way"))
        {
            myFiles = Directory.GetFiles("building");
        }
        Array.Sort(myFiles);

        //Удаление последнего элемента массива (там содержится xml файл с информацией о координатах области)
        List<string> paths = new List<string>();
        // Directory.GetFiles returns names in no guaranteed order, so they are sorted above: the
        // files named by id come before area.xml, which is last and dropped. An empty directory
        // yields an empty list because Length - 1 is -1.
        for (int path = 0; path < myFiles.Length - 1; path++)
        {
            paths.Add(myFiles[path]);
        }
        myFiles = paths.ToArray();

        //Координаты области на сонове, которых будет строиться карта
        double bottom = 0;
        double right = 0;

        //Координаты относительно области и переводящие в метры, для того минимального количества точек
        double lat = 0;
        double lon = 0;

        //Точка движения, количество текущих точек, класс по типу обекта, название объекта, адрес
        int id = 0;
        int levels = 1;
        string addr_street = "";
        string addr_house_number = "";

        bool outer = false;

        // OpenOrCreate makes an empty area.xml if none exists, and FileShare.None keeps the file
        // locked until Close; bottom and right stay 0 if the area element or its attributes are
        // missing.
        XmlTextReader reader = new XmlTextReader(new StreamReader(new FileStream(@"building\area.xml", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)));
        // With no resolver, the reader does not fetch external resources such as a DTD named in
        // the file.
        reader.XmlResolver = null;

        //Координаты области
        while (reader.Read())
        {
            // Узнаем тип текущего узла

            switch (reader.NodeType)
            {
                case XmlNodeType.Element: // Элемент
                    // Only bottom and right are read: the latitude in bottom and the longitude in
                    // right are the origin that every point below is measured from.
                    if (reader.Name.Equals("area"))
                    {

                        while (reader.MoveToNextAttribute()) // Читаем атрибуты
                        {
                            if (reader.Name.Equals("bottom"))
                            {
                                // The file writes numbers with a decimal point, so they are
                                // parsed in the invariant culture, whatever the machine's is.
                                bottom = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            else if (reader.Name.Equals("right"))
                            {
                                right = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    break;
            }
        }
        reader.Close();

        //Список кортежей хранящих данные о здании
        List<(int, double[][,], int, string, string)> buildings = new List<(int, double[][,], int, string, string)>();

        // Each file is read on its own; id, point list, levels, address and outer start fresh per
        // file, while bottom and right from the area file are shared by all of them.
        foreach (string path in myFiles)
        {
            //Считывание xml файла с информацией зданий с openstreetmap
            reader = new XmlTextReader(new StreamReader(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)));
            reader.XmlResolver = null;

            //Координаты здания
            List<double[,]> listCoord = new List<double[,]>();

            //Обнуление переменных
            id = 0;
            lat = 0;
            lon = 0;
            levels = 1;

            addr_street = "";
            addr_house_number = "";

            outer = false;

            while (reader.Read())
            {
                // Узнаем тип текущего узла

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element: // Элемент
                        if (type == "relation")
                        {
                            if (reader.Name.Equals("relation"))
                            {

                                while (reader.MoveToNextAttribute()) // Читаем атрибуты
                                {
                                    // Every attribute of the relation element is parsed as an
                                    // integer, so id ends as the last attribute's value and an
                                    // attribute that is no integer throws a FormatException.
                                    id = int.Parse(reader.Value);
                                }
                            }
                            else if (reader.Name.Equals("member"))
                            {

                                while (reader.MoveToNextAttribute()) // Читаем атрибуты
                                {
                                    if (reader.Name.Equals("role"))
                                    {
                                        // outer holds until the next member, so nd points count
                                        // only while the latest member had role outer; a member
                                        // with no role attribute leaves it as it was.
                                        if (reader.Value.Equals("outer"))
                                        {
                                            outer = true;
                                        }
                                        else
                                        {
                                            outer = false;
                                        }
                                    }
                                }
                            }
                            else if (reader.Name.Equals("nd") & outer)
                            {

                                while (reader.MoveToNextAttribute()) // Читаем атрибуты
                                {
                                    if (reader.Name.Equals("lat"))
                                    {
                                        // Latitude becomes metres north of the bottom value:
                                        // 40008550 / 360 is about 111134.86 m per degree. Example:
                                        // 55.751 against a bottom of 55.750 gives 0.001 ×
                                        // 111134.86 ≈ 111.13 m.
                                        lat = (Double.Parse(reader.Value, CultureInfo.InvariantCulture) - bottom) * 40008550 / 360;
                                    }
                                    else if (reader.Name.Equals("lon"))
                                    {
                                        // Example: 0.001 degrees east of right, with bottom at
                                        // 55.75, gives cos(55.75°) ≈ 0.5628 × 111321.38 ≈ 62652 m
                                        // per degree, so about 62.65 m.
                                        lon = Double.Parse(reader.Value, CultureInfo.InvariantCulture) - right;
                                        // A degree of longitude is 111321 m at the equator and
                                        // shrinks by the cosine of the latitude, here the area's
                                        // bottom edge in radians.
                                        double metrs = Math.Cos(bottom * Math.PI / 180) * 111321.377778;
                                        lon *= metrs;
                                    }
                                }
                                // Each point is kept as a 1×2 array, [0,0] the north distance used
                                // as X and [0,1] the east distance used as Z; an nd missing lat or
                                // lon keeps the value left from the previous point, or 0.
                                double[,] coordinat = { { lat, lon } };
                                listCoord.Add(coordinat);
                            }
                        }
                        else if (type == "way")
                        {
                            if (reader.Name.Equals("way"))
                            {

                                while (reader.MoveToNextAttribute()) // Читаем атрибуты
                                {
                                    // As with relations, each attribute of the way element is
                                    // parsed as an integer and the last one is kept as id.
                                    id = int.Parse(reader.Value);
                                }
                            }
                            else if (reader.Name.Equals("nd"))
                            {

                                // Unlike relations, every nd of a way is taken, with the same
                                // metre conversion.
                                while (reader.MoveToNextAttribute()) // Читаем атрибуты
                                {
                                    if (reader.Name.Equals("lat"))
                                    {
                                        lat = (Double.Parse(reader.Value, CultureInfo.InvariantCulture) - bottom) * 40008550 / 360;
                                    }
                                    else if (reader.Name.Equals("lon"))
                                    {
                                        lon = Double.Parse(reader.Value, CultureInfo.InvariantCulture) - right;
                                        double metrs = Math.Cos(bottom * Math.PI / 180) * 111321.377778;
                                        lon *= metrs;
                                    }
                                }
                                double[,] coordinat = { { lat, lon } };
                                listCoord.Add(coordinat);
                            }
                        }

                        // Tags are read in both modes. A k attribute sets a flag for the key it
                        // names and the v attribute after it fills that field, so a tag whose v
                        // comes before its k is ignored; the flags are local, so none carries into
                        // the next tag.
                        if (reader.Name.Equals("tag"))
                        {

                            bool levelst = false;
                            bool ast = false;
                            bool ahn = false;

                            while (reader.MoveToNextAttribute()) // Читаем атрибуты
                            {
                                if (reader.Name.Equals("k"))
                                {
                                    if (reader.Value.Equals("building:levels"))
                                    {
                                        levelst = true;
                                    }
                                    else if (reader.Value.Equals("addr:street"))
                                    {
                                        ast = true;
                                    }
                                    else if (reader.Value.Equals("addr:housenumber"))
                                    {
                                        ahn = true;
                                    }

                                }
                                if (reader.Name.Equals("v"))
                                {
                                    // One tag sets at most one flag, so these tests only choose
                                    // which field the v lands in; any other key leaves every flag
                                    // false and its v is skipped.
                                    if (ahn)
                                    {
                                        addr_house_number = reader.Value;
                                        ahn = false;
                                    }
                                    else if (ast)
                                    {
                                        addr_street = reader.Value;
                                        ast = false;
                                    }
                                    else if (levelst)
                                    {
                                        // A part level such as "2.5" counts as a whole one; a
                                        // value that is no number, such as "3;4", keeps the 1.
                                        levels = Double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double n) ? (int)Math.Ceiling(n) : levels;
                                        levelst = false;
                                    }
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement: //Конец элемента
                        // At the end of a way or relation element the collected points become one
                        // building: the tuple holds id, points, levels, street and house number.
                        if (reader.Name.Equals("way") || reader.Name.Equals("relation"))
                        {
                            (int, double[][,], int, string, string) elem = (id, listCoord.ToArray(), levels, addr_street, addr_house_number);

                            /* Далее идут циклы проверяющие выходит ли координата выход за область,
                             * для дальнейшего определения, что здание нам вообще нужно или его координаты находятся сильно за пределами области
                             * (Это также нужно для масштоба объекта)
                             */

                            for (int i = 0; i < elem.Item2.Length; i++)
                            {
                                // Because of the else, a point above maxX is not also tested
                                // against minX, and the same holds for Z. Example: with maxX 100
                                // and minX -50, a point at 130 moves only maxX.
                                if (elem.Item2[i][0, 0] > maxX)
                                {
                                    maxX = elem.Item2[i][0, 0];
                                }
                                else if (elem.Item2[i][0, 0] < minX)
                                {
                                    minX = elem.Item2[i][0, 0];
                                }
                                if (elem.Item2[i][0, 1] > maxZ)
                                {
                                    maxZ = elem.Item2[i][0, 1];
                                }
                                else if (elem.Item2[i][0, 1] < minZ)
                                {
                                    minZ = elem.Item2[i][0, 1];
                                }
                            }

                            /* корректировка координат и нахождения центра здания,
                             * для того, чтобы при уменьшения расстояния между точками здание при масштабе не исчезало
                             * это возникнает из-за того, что точки начинают находиться на более далёком расстоянии, чем от центра координат
                             */

                            double X = 0;
                            double Z = 0;
                            int t = 0;

                            // The centre skips point 0: in a closed OpenStreetMap way the last
                            // point repeats the first, so each corner counts once. Example:
                            // (0,0),(10,0),(10,10),(0,10),(0,0) averages the last four to (5,5).
                            for (int i = 1; i < elem.Item2.Length; i++)
                            {
                                X += elem.Item2[i][0, 0];
                                Z += elem.Item2[i][0, 1];
                                t++;
                            }
                            // With fewer than two points t stays 0 and X and Z become NaN, as
                            // double division by zero does not throw.
                            X /= t;
                            Z /= t;


                            List<int> trianglesList = new List<int>();
                            List<Vector3> verticesList = new List<Vector3>();
                            List<Vector3> allvertices = new List<Vector3> { };
                            List<Vector3> nlistVertices = new List<Vector3> { };

                            for (int i = 0; i < elem.Item2.Length; i++)
                            {
                                // Bottom ring at local height 0: X is taken off the north value
                                // and Z off the negated east value, and CreateCube places the
                                // object at (X, 1, Z), so the scene point is (north, 1, -east).
                                // Example: point (100, 50) with centre (90, 40) gives local (10,
                                // 0, -90) and scene (100, 1, -50).
                                allvertices.Add(new Vector3(Convert.ToSingle(elem.Item2[i][0, 0] - X), 0, -Convert.ToSingle(elem.Item2[i][0, 1]) - Convert.ToSingle(Z)));
                            }
                            for (int i = 0; i < elem.Item2.Length; i++)
                            {
                                // Top ring at 3 units per level, so a 5-level building's walls
                                // rise 15 above the object's origin; both rings keep the point
                                // order.
                                nlistVertices.Add(new Vector3(Convert.ToSingle(elem.Item2[i][0, 0] - X), Convert.ToSingle(elem.Item3 * 3), - Convert.ToSingle(elem.Item2[i][0, 1]) - Convert.ToSingle(Z)));
                            }
                            Vector3[] vertices = allvertices.ToArray();
                            Vector3[] nvertices = nlistVertices.ToArray();
                            // Indices 0 to n-1 are the bottom ring and n to 2n-1 the top ring, in
                            // the order they are added to verticesList below. This loop adds, for
                            // each edge i to i+1, the triangle bottom i, bottom i+1, top i in both
                            // windings so the wall shows from either side.
                            for (int i = 0; i < vertices.Length - 1; i++)
                            {
                                trianglesList.Add(i + 1);
                                trianglesList.Add(i);
                                trianglesList.Add(vertices.Length + i);

                                trianglesList.Add(i);
                                trianglesList.Add(i + 1);
                                trianglesList.Add(vertices.Length + i);
                            }
                            // The edge from the last point back to point 0 gets its lower
                            // triangle, bottom 0, bottom n-1, top 0, here and in the other winding
                            // just below.
                            trianglesList.Add(0);
                            trianglesList.Add(vertices.Length - 1);
                            trianglesList.Add(vertices.Length);


                            // verticesList is still empty at this point, so its Count is 0 and
                            // this is index 0.
                            trianglesList.Add(verticesList.Count);
                            trianglesList.Add(vertices.Length);
                            trianglesList.Add(vertices.Length - 1);
                            // This loop fills the upper half of each wall quad: with j = n-1-i,
                            // the triangle top j, top j-1, bottom j, again in both windings.
                            for (int i = 0; i < vertices.Length - 1; i++)
                            {
                                trianglesList.Add(vertices.Length + vertices.Length - 1 - i);
                                trianglesList.Add(vertices.Length + vertices.Length - 2 - i);
                                trianglesList.Add(vertices.Length - i - 1);

                                trianglesList.Add(vertices.Length + vertices.Length - 2 - i);
                                trianglesList.Add(vertices.Length + vertices.Length - 1 - i);
                                trianglesList.Add(vertices.Length - i - 1);
                            }
                            // These close the upper half of the last-to-first edge: top n-1,
                            // bottom n-1, top 0 in both windings. No triangle joins a ring to
                            // itself, so the mesh is walls only with no roof or floor; n points
                            // make 4n triangles, so 5 points make 20.
                            trianglesList.Add(vertices.Length + vertices.Length - 1);
                            trianglesList.Add(vertices.Length - 1);
                            trianglesList.Add(vertices.Length);
                            trianglesList.Add(vertices.Length + vertices.Length - 1);
                            trianglesList.Add(vertices.Length);
                            trianglesList.Add(vertices.Length - 1);

                            // Bottom ring first, then top ring, which is the index layout the
                            // triangles above assume.
                            foreach (Vector3 v in vertices)
                            {
                                verticesList.Add(v);
                            }
                            foreach (Vector3 n in nvertices)
                            {
                                verticesList.Add(n);
                            }

                            // CreateCube gets the centre, so the object's origin sits at (X, 1, Z)
                            // while the vertices carry the offsets; the address names the object.
                            CreateCube(trianglesList, verticesList, X, Z, elem.Item4, elem.Item5);

                            buildings.Add(elem);

                            //Обнуление переменных
                            levels = 1;
                            // levels and the point list reset after each element, so the next way
                            // or relation in the same file starts with no points and one level.
                            listCoord.Clear();
                        }
                        break;
                }
            }
            reader.Close();
        }
    }

    /// <summary>
    /// Reads every highway file and lays each way out as flat strips at height 0.1, or 0.11 for
    /// footways, 3 units wide per lane. Ways of three or more points get a square start, mitred
    /// joints from Gaus and a square end; ways of two points get one rectangle. Every point also
    /// widens the shared extents.
    /// </summary>
    private void Highway()
    {
        // As in Buildings, after sorting, the last name, area.xml, is dropped from the list.
        string[] myFiles = Directory.GetFiles("highway");
        Array.Sort(myFiles);

        //Удаление последнего элемента массива (там содержится xml файл с информацией о координатах области)
        List<string> paths = new List<string>();
        for (int path = 0; path < myFiles.Length - 1; path++)
        {
            paths.Add(myFiles[path]);
        }
        myFiles = paths.ToArray();

        //Координаты области на сонове, которых будет строиться карта
        double bottom = 0;
        double right = 0;

        //Координаты относительно области и переводящие в метры, для того минимального количества точек
        double lat = 0;
        double lon = 0;

        //Точка движения, количество полос, название улицы
        int id = 0;
        // Lanes is a double so footways and service roads can be half a lane; it starts at 1 for
        // ways with no lanes tag.
        double Lanes = 1;
        string name_street = "";

        // The highway area file is opened again, and each reader is closed once it is read.
        XmlTextReader reader = new XmlTextReader(new StreamReader(new FileStream(@"highway\area.xml", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)));
        reader.XmlResolver = null;

        //Координаты области
        while (reader.Read())
        {
            // Узнаем тип текущего узла

            switch (reader.NodeType)
            {
                case XmlNodeType.Element: // Элемент
                    if (reader.Name.Equals("area"))
                    {

                        while (reader.MoveToNextAttribute()) // Читаем атрибуты
                        {
                            if (reader.Name.Equals("bottom"))
                            {
                                bottom = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            else if (reader.Name.Equals("right"))
                            {
                                right = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    break;
            }
        }
        reader.Close();

        foreach (string path in myFiles)
        {
            //Считывание xml файла с информацией зданий с openstreetmap
            reader = new XmlTextReader(new StreamReader(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None)));
            reader.XmlResolver = null;

            //Координаты здания
            List<double[,]> listCoord = new List<double[,]>();

            //Обнуление переменных
            id = 0;
            lat = 0;
            lon = 0;
            Lanes = 1;

            name_street = "";

            while (reader.Read())
            {
                // Узнаем тип текущего узла

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element: // Элемент
                        if (reader.Name.Equals("way"))
                        {

                            while (reader.MoveToNextAttribute()) // Читаем атрибуты
                            {
                                id = int.Parse(reader.Value);
                            }
                        }
                        else if (reader.Name.Equals("nd"))
                        {

                            while (reader.MoveToNextAttribute()) // Читаем атрибуты
                            {
                                if (reader.Name.Equals("lat"))
                                {
                                    // Same conversion as in Buildings: metres north of bottom and
                                    // metres east of right, with the east scale fixed at the
                                    // bottom latitude.
                                    lat = (Double.Parse(reader.Value, CultureInfo.InvariantCulture) - bottom) * 40008550 / 360;
                                }
                                else if (reader.Name.Equals("lon"))
                                {
                                    lon = Double.Parse(reader.Value, CultureInfo.InvariantCulture) - right;
                                    double metrs = Math.Cos(bottom * Math.PI / 180) * 111321.377778;
                                    lon *= metrs;
                                }
                            }
                            double[,] coordinat = { { lat, lon } };
                            listCoord.Add(coordinat);
                        }
                        else if (reader.Name.Equals("tag"))
                        {

                            // Flags work as in Buildings: a k sets one and the following v is
                            // used. name:ru sets the street name, lanes the lane count, and a
                            // highway value of footway or service renames the way and sets 0.5
                            // lanes.
                            bool lanes = false;
                            bool name_ru = false;
                            bool tipe = false;

                            while (reader.MoveToNextAttribute()) // Читаем атрибуты
                            {
                                if (reader.Name.Equals("k"))
                                {
                                    if (reader.Value.Equals("lanes"))
                                    {
                                        lanes = true;
                                    }
                                    else if (reader.Value.Equals("name:ru"))
                                    {
                                        name_ru = true;
                                    }
                                    else if (reader.Value.Equals("highway"))
                                    {
                                        tipe = true;
                                    }

                                }
                                if (reader.Name.Equals("v"))
                                {
                                    if (name_ru)
                                    {
                                        name_street = reader.Value;
                                        name_ru = false;
                                    }
                                    else if (lanes)
                                    {
                                        // A lanes value that is not a number throws, which ends
                                        // Highway and the rest of Start.
                                        Lanes = Double.Parse(reader.Value);
                                        lanes = false;
                                    }
                                    else if (tipe && reader.Value.Equals("footway"))
                                    {
                                        // The footway name also marks the strip for the 0.11
                                        // height and materialFootway later. Whichever of the
                                        // name:ru and highway tags comes last sets the name, and a
                                        // later lanes tag overrides the 0.5.
                                        name_street = "Тротуар";
                                        Lanes = 0.5;
                                    }
                                    else if (tipe && reader.Value.Equals("service"))
                                    {
                                        // Service ways get their own name and half a lane but keep
                                        // the road height and material.
                                        name_street = "Проезд";
                                        Lanes = 0.5;
                                    }
                                }
                            }
                        }
                        break;
                    // This branch runs at every end tag, not only at a way's; an end tag with
                    // fewer than two points gathered makes nothing, and the list is cleared only
                    // in the branches below that draw.
                    case XmlNodeType.EndElement: //Конец элемента
                        (int, double[][,], double, string) elem = (id, listCoord.ToArray(), Lanes, name_street);

                        /* Далее идут циклы проверяющие выходит ли координата выход за область,
                         * для дальнейшего определения, что здание нам вообще нужно или его координаты находятся сильно за пределами области
                         * (Это также нужно для масштоба объекта)
                         */
                        for (int i = 0; i < elem.Item2.Length; i++)
                        {
                            // Every road point widens the extents just as building points do, so
                            // the floor and walls also take in the roads.
                            if (elem.Item2[i][0, 0] > maxX)
                            {
                                maxX = elem.Item2[i][0, 0];
                            }
                            else if (elem.Item2[i][0, 0] < minX)
                            {
                                minX = elem.Item2[i][0, 0];
                            }
                            if (elem.Item2[i][0, 1] > maxZ)
                            {
                                maxZ = elem.Item2[i][0, 1];
                            }
                            else if (elem.Item2[i][0, 1] < minZ)
                            {
                                minZ = elem.Item2[i][0, 1];
                            }
                        }

                        List<Vector3> verticesList = new List<Vector3>();

                        for (int i = 0; i < elem.Item2.Length; i++)
                        {
                            // Footways sit 0.01 above roads so the footway strip lies on top where
                            // the two overlap; scene Z is the negated east distance, as for
                            // buildings.
                            if (elem.Item4.Equals("Тротуар"))
                            {
                                verticesList.Add(new Vector3(Convert.ToSingle(elem.Item2[i][0, 0]), 0.11f, -Convert.ToSingle(elem.Item2[i][0, 1])));
                            }
                            else
                            {
                                verticesList.Add(new Vector3(Convert.ToSingle(elem.Item2[i][0, 0]), 0.1f, -Convert.ToSingle(elem.Item2[i][0, 1])));
                            }
                        }

                        List<int> tList = new List<int>();
                        List<Vector3> vList = new List<Vector3>();

                        /* Вот я долго не мог понять, как решить вопрос не соединения линий, решения было 2
                        * 1) Запрограмировать линии отдельно, отделить разрозненные линии, что должны быть едиными
                        * 2) Соединить линии, тем самым сделав связанный объект
                        */
                        if (verticesList.Count > 2)
                        {
                            // l is the first segment's length in the ground plane and h half the
                            // strip's width, lanes times 3 halved. Example: 2 lanes give h = 3, a
                            // strip 6 wide; a footway's 0.5 lanes give 0.75.
                            float l = (float)Math.Sqrt(Math.Pow(verticesList[1].x - verticesList[0].x, 2) + Math.Pow(verticesList[1].z - verticesList[0].z, 2));
                            float h = (float)elem.Item3 * 3 / 2;
                            float c = (float)Math.Sqrt(Math.Pow(l, 2) + Math.Pow(h, 2));

                            float l2 = (float)Math.Sqrt(Math.Pow(verticesList[2].x - verticesList[1].x, 2) + Math.Pow(verticesList[2].z - verticesList[1].z, 2));
                            float h2 = (float)elem.Item3 * 3 / 2;
                            float c2 = (float)Math.Sqrt(Math.Pow(l2, 2) + Math.Pow(h2, 2));

                            // v2 and v22 are the unit directions of the first two segments in x
                            // and z; their y is the ground height, which the corners below
                            // inherit.
                            Vector3 v2 = new Vector3((verticesList[1].x - verticesList[0].x) / l, verticesList[0].y, (verticesList[1].z - verticesList[0].z) / l);
                            Vector3 v22 = new Vector3((verticesList[2].x - verticesList[1].x) / l2, verticesList[0].y, (verticesList[2].z - verticesList[1].z) / l2);

                            // Adding (dz·h, −dx·h) moves a point h to one side of the segment and
                            // subtracting it moves the point to the other, as (dz, −dx) is
                            // perpendicular to (dx, dz). Example: points (0,0) to (10,0) with h =
                            // 3 give v3 = (0, −3) and v31 = (0, 3).
                            Vector3 v3 = new Vector3(verticesList[0].x + v2.z * h, v2.y, verticesList[0].z - v2.x * h);
                            Vector3 v31 = new Vector3(verticesList[0].x - v2.z * h, v2.y, verticesList[0].z + v2.x * h);

                            Vector3 v4 = new Vector3(verticesList[1].x + v2.z * h, v2.y, verticesList[1].z - v2.x * h);
                            Vector3 v41 = new Vector3(verticesList[1].x - v2.z * h, v2.y, verticesList[1].z + v2.x * h);

                            Vector3 v32 = new Vector3(verticesList[1].x + v22.z * h2, v22.y, verticesList[1].z - v22.x * h2);
                            Vector3 v312 = new Vector3(verticesList[1].x - v22.z * h2, v22.y, verticesList[1].z + v22.x * h2);

                            Vector3 v42 = new Vector3(verticesList[2].x + v22.z * h2, v22.y, verticesList[2].z - v22.x * h2);
                            Vector3 v412 = new Vector3(verticesList[2].x - v22.z * h2, v22.y, verticesList[2].z + v22.x * h2);

                            // Only these two start corners carry on into the loop; the other
                            // values here are recomputed there before they are read.
                            Vector3 vTranfer = v3;
                            Vector3 vTranfer1 = v31;

                            //Построение линии
                            CreateLine(tList, vList, elem.Item3, elem.Item4);

                            // Each pass draws the strip of segment i from the two corners left by
                            // the last pass to the mitred corners at point i+1. Example: points
                            // (0,0), (10,0), (10,10) with h = 3 give corners (0,−3), (0,3),
                            // (13,−3), (7,3).
                            for (int i = 0; i < verticesList.Count - 2; i++)
                            {
                                l = (float)Math.Sqrt(Math.Pow(verticesList[i + 1].x - verticesList[i].x, 2) + Math.Pow(verticesList[i + 1].z - verticesList[i].z, 2));
                                h = (float)elem.Item3 * 3 / 2;
                                c = (float)Math.Sqrt(Math.Pow(l, 2) + Math.Pow(h, 2));

                                l2 = (float)Math.Sqrt(Math.Pow(verticesList[i + 2].x - verticesList[i + 1].x, 2) + Math.Pow(verticesList[i + 2].z - verticesList[i + 1].z, 2));
                                h2 = (float)elem.Item3 * 3 / 2;
                                c2 = (float)Math.Sqrt(Math.Pow(l2, 2) + Math.Pow(h2, 2));

                                v2 = new Vector3((verticesList[i + 1].x - verticesList[i].x) / l, verticesList[i].y, (verticesList[i + 1].z - verticesList[i].z) / l);
                                v22 = new Vector3((verticesList[i + 2].x - verticesList[i + 1].x) / l2, verticesList[i].y, (verticesList[i + 2].z - verticesList[i + 1].z) / l2);

                                v3 = vTranfer;
                                v31 = vTranfer1;

                                v4 = new Vector3(verticesList[i + 1].x + v2.z * h, v2.y, verticesList[i + 1].z - v2.x * h);
                                v41 = new Vector3(verticesList[i + 1].x - v2.z * h, v2.y, verticesList[i + 1].z + v2.x * h);

                                v32 = new Vector3(verticesList[i + 1].x + v22.z * h2, v22.y, verticesList[i + 1].z - v22.x * h2);
                                v312 = new Vector3(verticesList[i + 1].x - v22.z * h2, v22.y, verticesList[i + 1].z + v22.x * h2);

                                v42 = new Vector3(verticesList[i + 2].x + v22.z * h2, v22.y, verticesList[i + 2].z - v22.x * h2);
                                v412 = new Vector3(verticesList[i + 2].x - v22.z * h2, v22.y, verticesList[i + 2].z + v22.x * h2);

                                // The next corner is where the left edge lines of the two segments
                                // meet, which mitres the joint; segments in one line meet where the
                                // first ends.
                                vTranfer = Gaus(v3, v4, v32, v42);
                                vTranfer1 = Gaus(v31, v41, v312, v412);

                                // Each strip is its own mesh object: corners 0 and 1 at the
                                // segment's start, 2 and 3 at its end.
                                tList = new List<int>();
                                vList = new List<Vector3>();
                                vList.Add(v3);
                                vList.Add(v31);
                                vList.Add(vTranfer);
                                vList.Add(vTranfer1);

                                // (0,1,2) and (2,3,1) cover the quad, and (1,0,2) and (3,2,1)
                                // repeat them in the other winding so the strip shows from above
                                // and below.
                                tList.Add(0);
                                tList.Add(1);
                                tList.Add(2);
                                tList.Add(2);
                                tList.Add(3);
                                tList.Add(1);

                                tList.Add(1);
                                tList.Add(0);
                                tList.Add(2);

                                tList.Add(3);
                                tList.Add(2);
                                tList.Add(1);
                                //Построение линии
                                CreateLine(tList, vList, elem.Item3, elem.Item4);

                                //После цикла на последнем полигоне заканчиваем линию концом
                                if (verticesList.Count - 3 == i)
                                {
                                    // On the last pass the final segment is drawn too: the mitred
                                    // corners at the second-last point are found again, and the
                                    // strip ends square at the last point with v42 and v412.
                                    l = (float)Math.Sqrt(Math.Pow(verticesList[verticesList.Count - 2].x - verticesList[verticesList.Count - 3].x, 2) + Math.Pow(verticesList[verticesList.Count - 2].z - verticesList[verticesList.Count - 3].z, 2));
                                    h = (float)elem.Item3 * 3 / 2;
                                    c = (float)Math.Sqrt(Math.Pow(l, 2) + Math.Pow(h, 2));

                                    l2 = (float)Math.Sqrt(Math.Pow(verticesList[verticesList.Count - 1].x - verticesList[verticesList.Count - 2].x, 2) + Math.Pow(verticesList[verticesList.Count - 1].z - verticesList[verticesList.Count - 2].z, 2));
                                    h2 = (float)elem.Item3 * 3 / 2;
                                    c2 = (float)Math.Sqrt(Math.Pow(l2, 2) + Math.Pow(h2, 2));

                                    v2 = new Vector3((verticesList[verticesList.Count - 2].x - verticesList[verticesList.Count - 3].x) / l, verticesList[verticesList.Count - 3].y, (verticesList[verticesList.Count - 2].z - verticesList[verticesList.Count - 3].z) / l);
                                    v22 = new Vector3((verticesList[verticesList.Count - 1].x - verticesList[verticesList.Count - 2].x) / l2, verticesList[verticesList.Count - 3].y, (verticesList[verticesList.Count - 1].z - verticesList[verticesList.Count - 2].z) / l2);

                                    //Вычисление точек с обрезкой длины линей под 90 градусов
                                    v3 = new Vector3(verticesList[verticesList.Count - 3].x + v2.z * h, v2.y, verticesList[verticesList.Count - 3].z - v2.x * h);
                                    v31 = new Vector3(verticesList[verticesList.Count - 3].x - v2.z * h, v2.y, verticesList[verticesList.Count - 3].z + v2.x * h);

                                    v4 = new Vector3(verticesList[verticesList.Count - 2].x + v2.z * h, v2.y, verticesList[verticesList.Count - 2].z - v2.x * h);
                                    v41 = new Vector3(verticesList[verticesList.Count - 2].x - v2.z * h, v2.y, verticesList[verticesList.Count - 2].z + v2.x * h);

                                    v32 = new Vector3(verticesList[verticesList.Count - 2].x + v22.z * h2, v22.y, verticesList[verticesList.Count - 2].z - v22.x * h2);
                                    v312 = new Vector3(verticesList[verticesList.Count - 2].x - v22.z * h2, v22.y, verticesList[verticesList.Count - 2].z + v22.x * h2);

                                    v42 = new Vector3(verticesList[verticesList.Count - 1].x + v22.z * h2, v22.y, verticesList[verticesList.Count - 1 ].z - v22.x * h2);
                                    v412 = new Vector3(verticesList[verticesList.Count - 1].x - v22.z * h2, v22.y, verticesList[verticesList.Count - 1].z + v22.x * h2);

                                    vTranfer = Gaus(v3, v4, v32, v42);
                                    vTranfer1 = Gaus(v31, v41, v312, v412);

                                    tList = new List<int>();
                                    vList = new List<Vector3>();
                                    // Final quad: from the last mitred pair to the square end, h
                                    // either side of the last point.
                                    vList.Add(vTranfer);
                                    vList.Add(vTranfer1);
                                    vList.Add(v42);
                                    vList.Add(v412);

                                    tList.Add(0);
                                    tList.Add(1);
                                    tList.Add(2);
                                    tList.Add(2);
                                    tList.Add(3);
                                    tList.Add(1);

                                    tList.Add(1);
                                    tList.Add(0);
                                    tList.Add(2);

                                    tList.Add(3);
                                    tList.Add(2);
                                    tList.Add(1);



                                    //Построение линии
                                    CreateLine(tList, vList, elem.Item3, elem.Item4);
                                }
                            }
                            //Обнуление переменных
                            Lanes = 1;
                            listCoord.Clear();
                        }
                        /* В случаи если были записаны только 2 вершины, то линия строится без вычислений, 
                         * но в начале которой находится срез угла под 90 градусов
                         */
                        else if (verticesList.Count == 2)
                        {

                            // With two points there is no joint to mitre: one rectangle whose
                            // corners lie h to either side of both points.
                            float l2 = (float)Math.Sqrt(Math.Pow(verticesList[verticesList.Count - 1].x - verticesList[verticesList.Count - 2].x, 2) + Math.Pow(verticesList[verticesList.Count - 1].z - verticesList[verticesList.Count - 2].z, 2));
                            float h2 = (float)elem.Item3 * 3 / 2;
                            float c2 = (float)Math.Sqrt(Math.Pow(l2, 2) + Math.Pow(h2, 2));

                            Vector3 v22 = new Vector3((verticesList[verticesList.Count - 1].x - verticesList[verticesList.Count - 2].x) / l2, verticesList[verticesList.Count - 2].y, (verticesList[verticesList.Count - 1].z - verticesList[verticesList.Count - 2].z) / l2);

                            Vector3 v32 = new Vector3(verticesList[verticesList.Count - 2].x + v22.z * h2, v22.y, verticesList[verticesList.Count - 2].z - v22.x * h2);
                            Vector3 v312 = new Vector3(verticesList[verticesList.Count - 2].x - v22.z * h2, v22.y, verticesList[verticesList.Count - 2].z + v22.x * h2);

                            Vector3 v42 = new Vector3(verticesList[verticesList.Count - 1].x + v22.z * h2, v22.y, verticesList[verticesList.Count - 1].z - v22.x * h2);
                            Vector3 v412 = new Vector3(verticesList[verticesList.Count - 1].x - v22.z * h2, v22.y, verticesList[verticesList.Count - 1].z + v22.x * h2);


                            tList = new List<int>();
                            vList = new List<Vector3>();
                            // Start pair first, end pair second, as in the longer path, so the
                            // same six triangles apply.
                            vList.Add(v32);
                            vList.Add(v312);
                            vList.Add(v42);
                            vList.Add(v412);

                            tList.Add(0);
                            tList.Add(1);
                            tList.Add(2);
                            tList.Add(2);
                            tList.Add(3);
                            tList.Add(1);

                            tList.Add(1);
                            tList.Add(0);
                            tList.Add(2);

                            tList.Add(3);
                            tList.Add(2);
                            tList.Add(1);
                            //Построение линии
                            CreateLine(tList, vList, elem.Item3, elem.Item4);
                            //Обнуление переменных
                            Lanes = 1;
                            listCoord.Clear();
                        }
                        break;
                }
            }
            reader.Close();
        }
    }

    //Создание класса: map, building
    private void CreateCube(List<int> triangles, List<Vector3> vertices, double X, double Z, string addr_street = "", string addr_house_number = "")
    {
        // Makes one building object from the wall mesh built in Buildings; the vertices are
        // offsets from (X, 1, Z), the object's position.
        GameObject zdanie = new GameObject();
        // With neither address part set the object gets a generic name; otherwise house number, a
        // space and street, such as "5 Main Street", with a leading or trailing space when one
        // part is empty.
        if (addr_street.Equals("") && addr_house_number.Equals(""))
        {
            zdanie.name = "Здание";
        }
        else
        {
            zdanie.name = addr_house_number + " " + addr_street;
        }

        zdanie.transform.localScale = new Vector3(1, 1, 1);
        zdanie.transform.localPosition = new Vector3((float)X, 1, (float)Z);

        MeshFilter filter = zdanie.AddComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        Renderer renderer = zdanie.AddComponent<MeshRenderer>();

        MeshCollider meshCollider = zdanie.AddComponent<MeshCollider>();
        // The collider is convex, so the mesh must keep within the triangle limit noted below; a
        // building of n points has 4n triangles, so 63 points make 252 and 64 make 256.
        meshCollider.convex = true;

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        // The collider is given the mesh once its vertices are set, as it bakes the mesh it is
        // given; convex colliders are limited to 255 triangles.
        meshCollider.sharedMesh = filter.mesh;
        // Buildings use materialBuilding with TextureRoad set as its main texture.
        renderer.material = materialBuilding;

        renderer.material.mainTexture = TextureRoad;

        // Optimize reorders the mesh data for rendering and RecalculateNormals sets vertex normals
        // from the triangles, both after the collider was given the mesh.
        mesh.Optimize();

        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Makes one road or footway object from ready vertex and triangle lists in scene coordinates,
    /// as the object stays at the origin. The name chooses the material: the footway name gives
    /// materialFootway, any other gives materialRoads, and an empty name becomes a generic road
    /// name.
    /// </summary>
    private void CreateLine(List<int> triangles, List<Vector3> vertices, double lines, string street_name)
    {
        GameObject doroga = new GameObject();
        if (street_name.Equals(""))
        {
            doroga.name = "Дорога";
        }
        else
        {
            doroga.name = street_name;
        }

        MeshFilter filter = doroga.AddComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        Renderer renderer = doroga.AddComponent<MeshRenderer>();

        if (street_name.Equals("Тротуар"))
        {
            renderer.material = materialFootway;
        }
        else
        {
            renderer.material = materialRoads;
        }



        // The texture goes to a shader property named road, not to the main texture used for
        // buildings.
        renderer.material.SetTexture("road", TextureRoad);

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.Optimize();

        mesh.RecalculateNormals();
    }


    //Метод Гауса для точки для вычисления точек среза линии под 90 градусов
    public Vector3 Gaus(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
    {
        // Finds where the line through v1 and v2 meets the line through v3 and v4 in the x-z
        // plane, solving the 2×2 system by Gaussian elimination with a row swap; y plays no part
        // in the solve. Example: (0,−3),(10,−3) and (13,0),(13,10) give (13, −3).
        float X = 0;
        int n = 2;
        float[,] matrix = new float[n, n];
        // Each row is the line a·x + b·z = c through its two points, with a = z1 − z2, b = x2 − x1
        // and c = x2·z1 − x1·z2. Example: (0,−3),(10,−3) give 0·x + 10·z = −30, so z = −3.
        matrix[0, 0] = v1.z - v2.z;
        matrix[0, 1] = v2.x - v1.x;
        matrix[1, 0] = v3.z - v4.z;
        matrix[1, 1] = v4.x - v3.x;
        float[] freeMemb = new float[n];
        freeMemb[0] = -v1.x * v2.z + v1.z * v2.x;
        freeMemb[1] = -v3.x * v4.z + v3.z * v4.x;
        float[] resMatrix = new float[n];

        // Lines that run on in one line, or nearly (the sine of their angle under 0.01), have no
        // one meeting point to find: the end of the first line is the corner.
        float det = matrix[0, 0] * matrix[1, 1] - matrix[0, 1] * matrix[1, 0];
        if (det * det <= 1e-4f * (matrix[0, 0] * matrix[0, 0] + matrix[0, 1] * matrix[0, 1]) * (matrix[1, 0] * matrix[1, 0] + matrix[1, 1] * matrix[1, 1]))
        {
            return new Vector3(v2.x, v1.y, v2.z);
        }
        // The row with the larger first coefficient goes first, so a line whose v1.z equals its
        // v2.z is no zero divisor.
        if (Math.Abs(matrix[1, 0]) > Math.Abs(matrix[0, 0]))
        {
            // Example: rows (0, 10 | −30) and (−10, 0 | −130) swap, as |−10| > 0, leaving −10 as
            // the pivot.
            matrix = new float[,] { { matrix[1, 0], matrix[1, 1] }, { matrix[0, 0], matrix[0, 1] } };
            freeMemb = new float[] { freeMemb[1], freeMemb[0] };
        }

        // With two rows this runs once: the second row loses its x term, leaving one equation in
        // z. In the example the factor is 0 / −10, so the row stays (0, 10 | −30).
        for (int k = 0; k < n - 1; k++)
        {
            for (int i = k + 1; i < n; i++)
            {
                for (int j = k + 1; j < n; j++)
                {
                    matrix[i, j] -= matrix[k, j] * (matrix[i, k] / matrix[k, k]);
                }
                freeMemb[i] -= freeMemb[k] * matrix[i, k] / matrix[k, k];
            }
        }

        // Back substitution: z from the second row, then x from the first using z. In the example
        // z = −30 / 10 = −3 and x = (−130 − 0) / −10 = 13.
        for (int i = n - 1; i >= 0; i--)
        {
            X = 0;
            for (int j = i + 1; j < n; j++)
            {
                X += matrix[i, j] * resMatrix[j];
            }
            resMatrix[i] = (freeMemb[i] - X) / matrix[i, i];
        }
        // The corner keeps the lines' height, 0.11 for a footway and 0.1 for a road.
        return new Vector3(resMatrix[0], v1.y, resMatrix[1]);
    }

    // Update is called once per frame
    public void Update()
    {
        // Escape is checked every frame; Application.Quit closes a built player and does nothing
        // in the editor.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitGame();
        }
    }

    private void QuitGame()
    {
        Application.Quit();
    }
}
