/*
 * Pulses a 2D light sprite's alpha with a sine wave each frame while the object is active. With a
 * positive lifeTime, the frequency steps up at one third and two thirds of the lifetime, and the
 * cycle restarts when the counter reaches lifeTime.
 */
using UnityEngine;
using FunkyCode;
using UniRx;

public class Light2dSinAlpha : MonoBehaviour
{
	[SerializeField] private float maxFrequency = 10f;
	[SerializeField] private float offset = 1f;
	[SerializeField] private float limit = 4f;
	[SerializeField] private float lifeTime;

	private float sinMultiplier;
	private FunkyCode.LightSprite2D light2D;
	private float counter;

	private void Awake()
	{
		light2D = GetComponentInChildren<LightSprite2D>();
	}

	private void Start()
	{
		Observable.EveryUpdate().Where(_=>gameObject.activeSelf).Subscribe(_ =>
		{
			float value;
			
			if (lifeTime > 0)
				value = (Mathf.Sin(Time.time * (3 + sinMultiplier * maxFrequency / lifeTime)) + offset) / limit;
			else
				value = (Mathf.Sin(Time.time * maxFrequency) + offset) / limit;

			if (lifeTime > 0)
			{
				float oneThird = lifeTime / 3f;
				float twoThirds = (lifeTime / 3f) * 2f;
				
				if (counter >= oneThird)
					sinMultiplier = oneThird;
				if (counter >= twoThirds)
					sinMultiplier = twoThirds;
				if(counter >= lifeTime)
					Reset();

				counter += Time.deltaTime;
			}

			light2D.color.a = value;
		}).AddTo(this);
	}

	private void OnDisable()
	{
		Reset();
	}

	public void Reset()
	{
		sinMultiplier = 0;
		counter = 0;
	}
}
