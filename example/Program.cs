// The example host: plays the Unity engine's part for the scripts, with the stand-in in
// stubs/UnityEngine. It starts in the menu scene, reads one line of input a frame from standard
// input, calls Update of every component of the active scene, builds the map scene as its Unity
// scene holds it, and prints what the scripts made of it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        bool quit = false;
        Application.quitting += () => quit = true;
        SceneManager.LoadScene("menu");
        SceneChanger changer = new GameObject { name = "SceneChanger" }.AddComponent<SceneChanger>();
        GameObject player = null, camera = null;

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Words: Escape, click, and Horizontal=, Vertical=, MouseX=, MouseY= with a number.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var axes = words.Where(word => word.Contains('=')).ToDictionary(
                word => word.Split('=')[0].Replace("Mouse", "Mouse "),
                word => float.Parse(word.Split('=')[1], CultureInfo.InvariantCulture));
            Input.SetFrame(axes, words.Contains("Escape") ? new[] { KeyCode.Escape } : new KeyCode[0]);

            // The menu's button.
            if (words.Contains("click") && SceneManager.GetActiveScene().name == "menu")
            {
                changer.ChangeScene("map");
            }
            Call("Update");

            if (player != null)
            {
                Console.WriteLine($"Player {player.transform.position} {player.transform.localRotation}, Camera {camera.transform.localRotation}");
            }
            else if (SceneManager.GetActiveScene().name == "map")
            {
                (player, camera) = BuildMap();
            }
        }
    }

    static (GameObject player, GameObject camera) BuildMap()
    {
        var fl = new GameObject { name = "Fl" };
        fl.AddComponent<Floor>().Fl = fl;
        var walls = Enumerable.Range(1, 4).Select(n => new GameObject { name = "wall_" + n }).ToArray();
        Building map = new GameObject { name = "Map" }.AddComponent<Building>();
        map.Fl = fl;
        map.wall_1 = walls[0];
        map.wall_2 = walls[1];
        map.wall_3 = walls[2];
        map.wall_4 = walls[3];
        // Art is not rebuilt: blank materials and texture.
        map.materialBuilding = new Material();
        map.materialRoads = new Material();
        map.materialFootway = new Material();
        map.TextureRoad = new Texture();
        var player = new GameObject { name = "Player" };
        player.AddComponent<Move>().controller = player.AddComponent<CharacterController>();
        var camera = new GameObject { name = "Camera" };
        camera.AddComponent<MouseLook>().playerBody = player.transform;

        // Floor is made before Map, so its Start waits for the converter before Building reads.
        Call("Awake");
        Call("Start");

        foreach (GameObject gameObject in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Transform transform = gameObject.transform;
            Mesh mesh = gameObject.GetComponent<MeshFilter>()?.mesh;
            Console.WriteLine($"{gameObject.name} {transform.position} {transform.localRotation} {transform.localScale}"
                + (mesh == null ? "" : $" vertices {mesh.vertices.Length} triangles {mesh.triangles.Length / 3}"));
        }
        Console.WriteLine($"Cursor.lockState {Cursor.lockState}");
        return (player, camera);
    }

    // Calls a method of every component of the active scene by name, as Unity does.
    static void Call(string method)
    {
        foreach (MonoBehaviour script in SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }
    }
}
