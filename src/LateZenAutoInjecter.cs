/*
 * A ZenAutoInjecter that skips its base work in test-room scenes. Its Construct is also skipped
 * whenever enableDoubleInjection is set, while Awake still runs the base outside test rooms.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

public class LateZenAutoInjecter : ZenAutoInjecter
{
    [SerializeField] private bool enableDoubleInjection;

    [Inject]
    public override void Construct()
    {
        if (enableDoubleInjection || MySceneManager.IsTestRoom(SceneManager.GetActiveScene())) return;
        base.Construct();
    }

    public override void Awake()
    {
        if (MySceneManager.IsTestRoom(SceneManager.GetActiveScene())) return;
        base.Awake();
    }
}
