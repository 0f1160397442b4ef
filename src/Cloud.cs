/*
 * Moves this cloud right every frame. Once it passes endX, after a short random delay, it is
 * placed back at startX with a randomly picked sprite.
 */
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public class Cloud : MonoBehaviour
{
   [SerializeField] private float speed = 2f;
   [SerializeField] private Sprite[] sprites;

   private float startX = -10f;
   private float endX = 10;
   
   private void Start()
   {
      var cloud = GetComponent<SpriteRenderer>();
         Observable.EveryUpdate()
            .Do((_) =>
            {
               // Movement is scaled by deltaTime, so speed is in units per second: at 2, crossing
               // the 20 units from -10 to 10 takes about 10 seconds.
               transform.Translate(Vector3.right * speed * Time.deltaTime);
            })
            .Where(_=>transform.position.x>endX )
            .Delay(System.TimeSpan.FromSeconds(Random.Range(0f,0.5f)))
            .Subscribe(_ =>
            {
               transform.position = new Vector3(startX,transform.position.y);
               cloud.sprite = sprites[Random.Range(0, sprites.Length)];
            })
            .AddTo(this);
   }
}
