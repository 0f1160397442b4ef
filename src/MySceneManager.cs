/*
 * Checks whether a scene's name contains TestRoom.
 */
using System;
using UnityEngine.SceneManagement;

public static class MySceneManager
{
    public static bool IsTestRoom(this UnityEngine.SceneManagement.Scene scene)
    {
        return scene.name.Contains("TestRoom");
    }
}
