/*
 * Launches an external program in Awake, then in Start waits for it to exit and reads
 * building.xml, turning each node's latitude and longitude into metre offsets from the area's
 * bottom-left corner. Tag attributes set the level count, street and house number, and every
 * closing tag appends the points gathered so far, together with these values, to one list. The
 * bounding box of those points then sets the position and scale of the Fl object. These values are
 * shared across the read loop, so the order of elements in the file decides what each entry gets.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Floor : MonoBehaviour
{
    /// <summary>
    /// Object that is centred on and stretched over the parsed points once Start has read the file.
    /// </summary>
    public GameObject Fl;
    public Process myProcess;
    public Material nMaterial;
    
    private void Awake()
    {
        // Awake runs before Start, so the program is already running when Start waits on it; the
        // relative path resolves against the working directory.
        myProcess = Process.Start(@"Release\osm.exe");
    }
	
    private void Start()
    {
        // The loop spins without yielding, so the frame does not finish and the file is not opened
        // until the program has exited.
        while (!myProcess.HasExited) { }

        print("d");
        var stream = new FileStream("building.xml", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        XmlTextReader reader = new XmlTextReader(new StreamReader(stream));
        print("file found");

        // Each entry holds a way id, its points as one-by-two arrays of north and east metres, the
        // level count, the street and the house number.
        List<(int, double[][,], int, string, string)> master_arr = new List<(int, double[][,], int, string, string)>();

        double bottom = 0, left = 0, right = 0;
        List<double[,]> arr = new List<double[,]>();
        int id = 0;
        double x = 0, y = 0;
        // Levels goes back to 1 after each closing tag, but street and houseNumber are never
        // reset, so an entry with no address tags keeps the previous one's.
        int levels = 1;
        string street = "asd";
        string houseNumber = " ";

        while (reader.Read())
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    
                    if (reader.Name.Equals("area"))
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name.Equals("bottom"))
                            {
                                // The file writes numbers with a decimal point, so they are
                                // parsed in the invariant culture, whatever the machine's is.
                                bottom = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            else if (reader.Name.Equals("left"))
                            {
                                left = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                            }
                            else if (reader.Name.Equals("top"))
                            {
                                var y1 = (Double.Parse(reader.Value, CultureInfo.InvariantCulture) - bottom) * 40008550 / 360;
                            }
                            else if (reader.Name.Equals("right"))
                            {
                                right = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                                right -= left;
                            }
                            right *= Math.Cos(y) * 111321.377778;
                        }
                    }
                    else if (reader.Name.Equals("way"))
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            // Every attribute is parsed as an integer and the last one wins, so a
                            // way with only id="42" gives 42, and a non-numeric attribute throws.
                            id = Int32.Parse(reader.Value);
                        }
                    }
                    else if (reader.Name.Equals("nd"))
                    {
                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name.Equals("lat"))
                            {
                                x = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                                // 40008550 m over 360 is about 111135 m per degree of latitude, so
                                // a node 0.001 degrees above bottom lands about 111 m along x.
                                x = (x - bottom) * 40008550 / 360;
                            }
                            else if (reader.Name.Equals("lon"))
                            {
                                y = Double.Parse(reader.Value, CultureInfo.InvariantCulture);
                                y -= left;
                                // A degree of longitude is 111321 m at the equator and shrinks
                                // by the cosine of the latitude, here the bottom edge's.
                                y *= Math.Cos(bottom * Math.PI / 180) * 111321.377778;
                            }
                        }
                        // An nd element missing lat or lon reuses that value from the previous
                        // node.
                        arr.Add(new double[,] { { x, y } });
                    }
                    else if (reader.Name.Equals("tag"))
                    {
                        // The flags note which key a k attribute named, so the following v
                        // attribute goes to the matching field; this relies on k coming before v.
                        bool levelst = false;
                        bool ast = false;
                        bool ahn = false;
                        while (reader.MoveToNextAttribute())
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
                                if (ahn)
                                {
                                    houseNumber = reader.Value;
                                    ahn = false;
                                }
                                else if (ast)
                                {
                                    street = reader.Value;
                                    ast = false;
                                }
                                else if (levelst)
                                {
                                    // A part level counts as a whole one; a value that is no
                                    // number, such as "3;4", keeps the 1.
                                    levels = Double.TryParse(reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double n) ? (int)Math.Ceiling(n) : levels;
                                    levelst = false;
                                }
                            }
                        }
                    }
                    break;
                case XmlNodeType.EndElement:
                    // Self-closing elements such as nd and tag raise no EndElement, so this runs
                    // at closing tags like that of way; the last point collected is dropped, which
                    // in a closed OSM way repeats the first.
                    if (arr.Count != 0)
                    {
                        arr.RemoveAt(arr.Count - 1);
                    }
                    // An entry is appended at every closing tag, even when no points were
                    // gathered, and it takes the id of the most recent way.
                    master_arr.Add((id, arr.ToArray(), levels, street, houseNumber));
                    levels = 1;
                    arr.Clear();
                    break;
            }
        }
        reader.Close();

        // Bounds start from the first point of the first entry, which throws if the list or that
        // entry's points are empty.
        var max_x = master_arr[0].Item2[0][0, 0];
        var min_x = master_arr[0].Item2[0][0, 0];
        var max_y = master_arr[0].Item2[0][0, 1];
        var min_y = master_arr[0].Item2[0][0, 1];
        
        
        
        for (int i = 0; i < master_arr.Count - 1; i++)
        {
            for (int ii = 0; ii < master_arr[i].Item2.Length; ii++)
            {
                if (master_arr[i].Item2[ii][0, 0] >max_x)
                {
                    max_x = master_arr[i].Item2[ii][0, 0];
                }
                else if (master_arr[i].Item2[ii][0, 0] < min_x)
                {
                    min_x = master_arr[i].Item2[ii][0, 0];
                }
                if (master_arr[i].Item2[ii][0, 1] > max_y)
                {
                    max_y = master_arr[i].Item2[ii][0, 1];
                }
                else if (master_arr[i].Item2[ii][0, 1] < min_y)
                {
                    min_y = master_arr[i].Item2[ii][0, 1];
                }
            }
        }
        var renderer = GetComponent<Renderer>();
        
        // The centre of the north extent becomes negative X and the centre of the east extent
        // becomes Z, so x from 0 to 200 m gives X = -100.
        Fl.transform.position =
            new Vector3(-Convert.ToSingle(max_x + min_x) / 2, 0.0f,
                Convert.ToSingle(max_y + min_y) / 2);
        // Y scale is 0; X is the north span plus 100, times 1000, and Z is the east span plus 1,
        // times 10, so a 200 m north span gives an X scale of 300000.
        Fl.transform.localScale =
            new Vector3(Convert.ToSingle(max_x - min_x + 100) * 1000,
                0, Convert.ToSingle(1.0f + max_y - min_y) * 10);
    }


    private void Update()
    {
    }
}
