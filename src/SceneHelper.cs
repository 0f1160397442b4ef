/*
 * Runs scene changes as coroutines on UniRx's MainThreadDispatcher. ChangeScene loads a scene
 * additively, records it with a one-shot sceneLoaded handler and then makes it active. RestartTo
 * kills all tweens, pauses time, destroys Zenject's ProjectContext and loads the scene alone, and
 * IsRestarting blocks a second restart while one runs.
 */
using System.Collections;
using DG.Tweening;
using Helpers;
using TelraRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UniRx;
using Zenject;

public static class SceneHelper
{
    #region Fields

    public static Scene LastLoadedScene;
    public static bool IsRestarting { get; private set; }

    #endregion

    #region PublicMethods

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void LoadCommonScene()
    {
    }

    public static Coroutine ChangeScene(string sceneName)
    {
        return MainThreadDispatcher.StartCoroutine(ChangeSceneRoutine(sceneName));
    }

    public static void RestartTo(string sceneName)
    {
        if (!IsRestarting)
        {
            // IsRestarting is set before the coroutine starts and cleared only after the load, so
            // calls in between are ignored.
            IsRestarting = true;
            MainThreadDispatcher.StartCoroutine(RestartGameRoutine(sceneName));
        }
    }

    #endregion

    #region PrivateMethods

    private static IEnumerator RestartGameRoutine(string sceneName)
    {
	    DOTween.KillAll();
	    TimeScaleHelper.Pause();
	    
	    Object.Destroy(ProjectContext.Instance.gameObject);

        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
	    
	    // Time stays paused for the whole load and is restored only after it.
	    TimeScaleHelper.Reset();
        IsRestarting = false;
        
        EventManager.SendGameRestarted(sceneName);
    }

    private static IEnumerator ChangeSceneRoutine(string sceneName)
    {
        // The handler removes itself on its first call, so a later load does not overwrite
        // LastLoadedScene through it.
        SceneManager.sceneLoaded += OnSceneLoaded;
        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // This relies on OnSceneLoaded having already stored the newly loaded scene in
        // LastLoadedScene.
        SceneManager.SetActiveScene(LastLoadedScene);
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        LastLoadedScene = scene;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        
        EventManager.SendSceneChanged(scene.name);
    }

    #endregion
}
