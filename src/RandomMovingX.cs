/*
 * Wanders the object back and forth along direction, starting from a random point between its
 * original position and original position + direction. It draws a new random speed from speedRange
 * at each turn. An EveryUpdate subscription, disposed with the component, moves it each frame.
 * Only x decides when to turn, and the sign of direction.x picks which comparisons apply.
 */
using DG.Tweening;
using UnityEngine;
using UniRx;

public class RandomMovingX : MonoBehaviour
{
	#region SerializeFields

	[SerializeField] private Vector3 direction;
	[SerializeField] private Vector2 speedRange = new Vector2(0.05f, 0.1f);
	private bool isPositiveX;
	private float speed;

	#endregion

	#region MonoBehaviour Events

	private void Start()
	{
		// Random.Range with ints excludes its upper bound, so this is 0 or 1, and either direction
		// starts with equal odds.
		isPositiveX = Random.Range(0, 2) == 1;
		RandomizeSpeed();
		var startPos = transform.position;
		// Assigning a Vector2 to transform.position sets z to 0.
		var randomPos = new Vector2(Random.Range(startPos.x, startPos.x + direction.x), Random.Range(startPos.y, startPos.y + direction.y));
		transform.position = randomPos;

		Observable.EveryUpdate()
			.Subscribe(_ =>
			{
				if (direction.x > 0)
				{
					if (isPositiveX)
					{
						// The bound is tested before stepping, so the object can pass the bound by
						// one frame's step. With startPos.x 0 and direction.x 2, it moves right
						// until x >= 2, then left until x <= 0.
						if (transform.position.x >= startPos.x + direction.x)
						{
							isPositiveX = !isPositiveX;
							RandomizeSpeed();
						}
						// The target is always one direction away, so each frame moves speed *
						// Time.deltaTime along the full direction vector, y included. The step is
						// capped at that vector's length.
						transform.position = Vector3.MoveTowards(transform.position, transform.position + direction, speed * Time.deltaTime);
					}
					else
					{
						if (transform.position.x <= startPos.x)
						{
							isPositiveX = !isPositiveX;
							RandomizeSpeed();
						}
						transform.position = Vector3.MoveTowards(transform.position, transform.position - direction, speed * Time.deltaTime);
					}
				}
				else
				{
					if (isPositiveX)
					{
						// With a negative direction.x, the far bound lies left of startPos.x, so
						// the comparisons are mirrored.
						if (transform.position.x <= startPos.x + direction.x)
						{
							isPositiveX = !isPositiveX;
							RandomizeSpeed();
						}
						transform.position = Vector3.MoveTowards(transform.position, transform.position + direction, speed * Time.deltaTime);
					}
					else
					{
						if (transform.position.x >= startPos.x)
						{
							isPositiveX = !isPositiveX;
							RandomizeSpeed();
						}
						transform.position = Vector3.MoveTowards(transform.position, transform.position - direction, speed * Time.deltaTime);
					}
				}
			}).AddTo(this);
	}

	#endregion

	#region PrivateMethods

	private void RandomizeSpeed()
	{
		speed = Random.Range(speedRange.x, speedRange.y);
	}

	#endregion
}
