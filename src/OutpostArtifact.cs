/*
 * A pooled banner that buffs players standing inside its trigger radius and tints them with a
 * copied colour material. OnSpawned sets the buff values, position, radius scale and sounds. Start
 * wires the radius trigger so that players who enter get five stat modifiers and the extra
 * material, and players who leave lose them. OnDespawned strips the modifiers and material from
 * each player still listed, resets rotation and stops the looping sound. The same modifier objects
 * are handed to every player inside, so one change to a Value reaches all of them.
 */
using System.Collections.Generic;
using System.Linq;
using Custom;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class OutpostArtifact : MonoBehaviour, IPoolable<Vector3, float, float, float, float, Color>
{
    public class Pool : MyMonoPool<Vector3, float, float, float, float, Color, OutpostArtifact>
    {
    }

    [SerializeField] private SpriteRenderer radiusView;
    [SerializeField] private ParticleSystem radiusParticles;
    [SerializeField] private ParticleSystem gainParticles;

    /// <summary>
    /// These modifier objects are created once per instance in Awake and reused across spawns. Only
    /// their Value changes between spawns.
    /// </summary>
    private ModifiableValueData speedRange;
    private ModifiableValueData modifiableChargeValueData;
    private ModifiableValueData modifiableDurationValueData;
    private ModifiableValueData attack;

    private ModifiableValueData defence;
    private List<PlayerStateBehaviour> players = new List<PlayerStateBehaviour>();
    private float attackSpeedBuff;
    [Inject] private Managers.AudioManagerFmod audioManager;
    [Inject] private Managers.ResourcesManager resourcesManager;
    [SerializeField] private Color materialColor;

    /// <summary>
    /// Every copied colour material carries this name, so removal can filter it out of a renderer's
    /// material list by name.
    /// </summary>
    private string materialName = "BannerColor";
    private FMOD.Studio.EventInstance loopSound;
    private Material addColorMaterial;
    private void Awake()
    {
        speedRange = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        modifiableChargeValueData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        modifiableDurationValueData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        attack = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        defence = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
    }

    private void Start()
    {
        // The shared "AddColor" material is cloned, so setting this instance's colour leaves the
        // resource entry unchanged.
        resourcesManager.Materials.TryGetValue("AddColor",  out Material material);
        addColorMaterial = Instantiate(material);
        addColorMaterial.name = materialName;
        addColorMaterial.color = materialColor;
        radiusView.gameObject.OnTriggerExit2DAsObservable().Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null).Subscribe(player =>
            {
                // When the list holds at most the leaving player, the shared charge and duration
                // values are zeroed. With other players still listed, those values are kept for
                // them.
                if (players.Count <= 1)
                {
                    modifiableDurationValueData.Value = 0f;
                    modifiableChargeValueData.Value = 0f;
                }
                player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.DeleteModifier(speedRange);
                player.StatsManagerPlayer.AttackStats.AttackDuration.DeleteModifier(modifiableDurationValueData);
                player.StatsManagerPlayer.FirstSkillMinCharge.DeleteModifier(modifiableChargeValueData);
                player.StatsManagerPlayer.Damage.DeleteModifier(attack);
                player.StatsManagerPlayer.Defence.DeleteModifier(defence);
                // The material filter runs over every listed player, including those still inside,
                // before the leaver is removed from the list.
                players.ForEach(a=>a.SpriteRenderers.ForEach(spriteRenderer =>  spriteRenderer.materials = spriteRenderer.materials.Where(x=>!x.name.Contains(materialName)).ToArray()));
                players.Remove(player);
            }).AddTo(this);
        radiusView.gameObject.OnTriggerEnter2DAsObservable().Select(collider => collider.GetComponent<PlayerStateBehaviour>())
            .Where(player => player != null).Subscribe(player =>
            {
                // A speedBuff of 0.25, for example, sets both the minimum charge value and the
                // attack duration value to 0.75.
                modifiableChargeValueData.Value = 1f - attackSpeedBuff;
                player.StatsManagerPlayer.FirstSkillMinCharge.AddModifier(modifiableChargeValueData);
                modifiableDurationValueData.Value = 1f - attackSpeedBuff;
                player.StatsManagerPlayer.AttackStats.AttackDuration.AddModifier(modifiableDurationValueData);
                players.Add(player);
                player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.AddModifier(speedRange);
                player.StatsManagerPlayer.Damage.AddModifier(attack);
                player.StatsManagerPlayer.Defence.AddModifier(defence);
                // The append runs over every listed player, so a player already inside receives
                // the material again each time someone else enters.
                players.ForEach(a=>a.SpriteRenderers.ForEach(spriteRenderer => spriteRenderer.materials = spriteRenderer.materials.Append(addColorMaterial).ToArray()));
            }).AddTo(this);
    }

    public void OnDespawned()
    {
        // Only players still in the list are cleaned up here. Anyone who left earlier had the
        // modifiers removed by the exit handler.
        foreach (var player in players)
        {
            player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.DeleteModifier(speedRange);
            player.StatsManagerPlayer.AttackStats.AttackDuration.DeleteModifier(modifiableDurationValueData);
            player.StatsManagerPlayer.FirstSkillMinCharge.DeleteModifier(modifiableChargeValueData);
            player.StatsManagerPlayer.Damage.DeleteModifier(attack);
            player.StatsManagerPlayer.Defence.DeleteModifier(defence);
            player.SpriteRenderers.ForEach(spriteRenderer =>  spriteRenderer.materials = spriteRenderer.materials.Where(material=>!material.name.Contains(materialName)).ToArray());
        }

        // Both rotations are reset so the pooled object starts level on its next spawn.
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        // The loop instance started in OnSpawned is faded out and released before the exit sound
        // plays.
        loopSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        loopSound.release();
        audioManager.Play(new Models.FmodAudioData("SFX/ItemTake/RuneItem/BannerOut", transform, null, 0f, true, true));
    }

    public void OnSpawned(Vector3 position, float speedBuff, float attackBuff, float defenceBuff, float radius,
        Color color)
    {
        transform.position = position;
        // speedBuff is clamped to 0..1 for the shoot-duration value, so 0.3 gives 1.3 and 2 gives
        // 2. attackSpeedBuff keeps the raw value, which the enter handler uses.
        speedRange.Value = 1f + Mathf.Clamp(speedBuff, 0f, 1f);
        attack.Value = attackBuff;
        defence.Value = defenceBuff;
        attackSpeedBuff = speedBuff;
        // The trigger area grows with this scale, so radius sets how far the buff reaches.
        radiusView.transform.localScale = Vector3.one * radius;
        audioManager.Play(new Models.FmodAudioData("SFX/ItemTake/RuneItem/BannerIn", transform, null, 0f, true, true));
        loopSound = audioManager.Play(new Models.FmodAudioData("SFX/ItemTake/RuneItem/BannerLoop", transform, null, 0f, true, true));
    }
}
