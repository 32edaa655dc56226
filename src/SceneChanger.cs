/*
 * Loads a named scene only after the external program has been started and has exited, disposing
 * any earlier process first, and quits the application whenever Escape is pressed.
 */
using UnityEngine.SceneManagement;
using System.Diagnostics;
using UnityEngine;


public class SceneChanger : MonoBehaviour
{
    public Process myProcess;

    public void ChangeScene(string sceneName)
    {
        myProcess?.Dispose();
        myProcess =Process.Start(@"Release\osm.exe");
        while (!myProcess.HasExited) { }
        SceneManager.LoadScene(sceneName);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitGame();
        }
    }

    private void QuitGame()
    {
        Application.Quit();
        UnityEngine.Debug.Log("Game is exiting");
    }
}
