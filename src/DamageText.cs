/*
 * Pooled floating combat text. OnSpawned places and styles the text and schedules a despawn after
 * LifeTime. A per-frame subscription started in Start drifts it along Direction and shrinks it
 * near the end of its run. OnDespawned restores the scale, font size and style captured earlier,
 * so a reused instance starts clean.
 */
using System;
using Custom;
using UniRx;
using UnityEngine;
using Zenject;

public class DamageText : MonoBehaviour, IPoolable<DamageText.Settings>
{
    public class Settings
    {
        public Vector3 Position;
        public string Text;
        public Vector3 Direction;
        public Color Color;
        public bool IsCritical;
        public float PositionMultiplier;
        public float LifeTime;

        public Settings(Vector3 position, string text, Vector3 direction, Color color, bool isCritical = false,
            float positionMultiplier = 6f, float lifeTime = 0.5f)
        {
            Position = position;
            Text = text;
            Direction = direction;
            Color = color;
            IsCritical = isCritical;
            PositionMultiplier = positionMultiplier;
            LifeTime = lifeTime;
        }
    }

    public class Pool : MyMonoPool<Settings, DamageText>
    {
    }

	[SerializeField]
	private UnityEngine.TextMesh textMesh;

	private Vector3 direction;

	private float positionCounter;

	private float positionMultiplier;

	private float scaleCounter;

	private UnityEngine.Vector3 initialSize;

	private int tempSize;

	private UnityEngine.FontStyle tempStyle;

	/// <summary>
	/// A critical hit scales the Awake font size; for example, 20 becomes 34.
	/// </summary>
	private float critFontMultiplier = 1.7f;

	private UnityEngine.FontStyle critFontStyle = UnityEngine.FontStyle.Italic;

	[Zenject.Inject]
	private DamageText.Pool selfPool;

	public void OnDespawned()
	{
		this.transform.localScale = this.initialSize;
		this.textMesh.fontSize = this.tempSize;
		this.textMesh.fontStyle = this.tempStyle;
	}

	public void OnSpawned(DamageText.Settings settings)
	{
		this.transform.position = settings.Position;
		// Captured on each spawn and restored on despawn, undoing the shrinking done by the update
		// loop.
		this.initialSize = this.transform.localScale;
		this.direction = settings.Direction.normalized;
		// Both counters give 0.5 s of motion regardless of LifeTime; with the default LifeTime,
		// the despawn lands as they run out.
		this.positionCounter = 0.5f;
		this.positionMultiplier = settings.PositionMultiplier;
		this.scaleCounter = 0.5f;
		this.textMesh.text = settings.Text;
		this.textMesh.color = settings.Color;

		if (settings.IsCritical)
		{
			// Always scales the size restored on despawn, so critical hits on a reused instance
			// never compound.
			this.textMesh.fontSize = Mathf.RoundToInt(this.textMesh.fontSize * this.critFontMultiplier);
			this.textMesh.fontStyle = this.critFontStyle;
		}

		(from _ in Observable.Timer(TimeSpan.FromSeconds(settings.LifeTime)).First()
			select _).Subscribe(delegate
		{
			// First() ensures the despawn fires exactly once per spawn.
			this.selfPool.Despawn(this);
		}).AddTo(this);
	}

	private void Awake()
	{
		this.tempSize = this.textMesh.fontSize;
		this.tempStyle = this.textMesh.fontStyle;
	}

	private void Start()
	{
		(from _ in Observable.EveryUpdate().Where((_) => gameObject.activeSelf)
		select _).Subscribe(delegate(long _)
		{
			// Drifts at full speed for 0.2 s, then slows by 20 units per second. The default
			// multiplier of 6 reaches zero in the last 0.3 s and then stays unchanged.
			if (this.positionCounter > 0f)
			{
				float deltaTime = Time.deltaTime;
				this.positionCounter -= deltaTime;
				this.transform.position += this.direction * this.positionMultiplier * deltaTime;
				if ((double)this.positionCounter <= 0.3 && this.positionMultiplier >= 0f)
				{
					this.positionMultiplier -= deltaTime * 20f;
				}
			}

			if (this.scaleCounter > 0f)
			{
				float deltaTime2 = Time.deltaTime;
				this.scaleCounter -= deltaTime2;
				// During the last 0.15 s, shrinks each axis by 3 units per second, roughly 0.45 in
				// total.
				if ((double)this.scaleCounter <= 0.15)
				{
					float num = deltaTime2 * 3f;
					this.transform.localScale -= new UnityEngine.Vector3(num, num, num);
				}
			}
		}).AddTo(this);
	}
}
