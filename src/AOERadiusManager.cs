/*
 * Takes radius views from a pool, sets their size and lifetime, parents them at the origin of the
 * given transform and starts a rise sound on that transform. DespawnRadius fades out and releases
 * the sound stored by the latest SpawnRadius call, then returns the view to the pool.
 */
using UnityEngine;
using Zenject;

public class AOERadiusManager
{
    private readonly AOEBuffsRadiusView.Pool radiusPool;
    private readonly Managers.AudioManagerFmod audioManager;
    private FMOD.Studio.EventInstance riseSound;

    public AOERadiusManager(AOEBuffsRadiusView.Pool radiusPool, Managers.AudioManagerFmod audioManager)
    {
        this.radiusPool = radiusPool;
        this.audioManager = audioManager;
    }

    public AOEBuffsRadiusView SpawnRadius(Transform parent, float radiusScale, float lifeTime)
    {
        var radius = radiusPool.Spawn();
        radius.Size = radiusScale;
        radius.LifeTime = lifeTime;
        SetViewPosition(radius.transform, parent);

        riseSound = audioManager.Play(new Models.FmodAudioData("SFX/AOE/RiseUp", parent, null, 0f, true, true));
        
        return radius;
    }

    /// <summary>
    /// Stops the sound with fade-out before releasing it, so it ends gradually instead of being cut
    /// off, and only then despawns the view.
    /// </summary>
    public void DespawnRadius(AOEBuffsRadiusView radiusView)
    {
        riseSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        riseSound.release();
        radiusPool.Despawn(radiusView);
    }

    private Vector2 GetUIDiameter()
    {
        return Vector2.one * Utils.General.UIUnitSize * 2;
    }

    private void SetViewPosition(Transform view, Transform parent)
    {
        // SetParent keeps the world position by default, so the next line is needed to snap the
        // view onto the parent's origin.
        view.transform.SetParent(parent);
        view.transform.localPosition = Vector3.zero;
    }
}
