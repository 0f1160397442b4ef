/*
 * Tries each FMOD path in Pathes by playing it at this transform and then stopping all music, and
 * collects the paths whose call throws. The collected paths are logged as one newline-separated
 * string, followed by an END marker.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using Zenject;

public class FindMusic : MonoBehaviour
{
    private AudioManagerFmod managerFmod;

    [Inject]
    private void Init(AudioManagerFmod managerFmod)
    {
        this.managerFmod = managerFmod;
    }

    private string[] Pathes =
    {
        ""
    };

    private void Test()
    {
        var res = "";
        foreach (var path in Pathes)
        {
            try
            {
                managerFmod.Play(new FmodAudioData(path, transform));
                managerFmod.StopAllMusic();
            }
            catch (Exception e)
            {
                res += $"{path}\r\n";
            }
        }

        // Music is stopped once more after the loop, which covers a path whose Play threw before
        // its own stop call.
        managerFmod.StopAllMusic();

        Debug.Log(res);
        Debug.Log("END");
    }
}
