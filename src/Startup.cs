/*
 * Boot object that jumps straight to the "StartGame" scene as soon as it awakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour
{

    private void Awake()
    {
        SceneManager.LoadScene("StartGame");
    }
}
