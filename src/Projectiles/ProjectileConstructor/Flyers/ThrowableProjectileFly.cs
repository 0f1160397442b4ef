/*
 * Plays a lobbed throw as one DOTween sequence. The root moves along the offset while the graphic
 * rises and grows and the shadow grows; each of these peaks halfway through and then returns. The
 * shared OnComplete subject fires when the whole sequence ends.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Projectiles.ProjectileConstructor.Flyers
{
    public class ThrowableProjectileFly : ProjectileFlyManager
    {
        [SerializeField] private float flyTime = 0;
        [SerializeField] private float upNess = 0.3f;
        [SerializeField] private float scaling = 1.5f;

        [SerializeField] private Transform shadow;
        [SerializeField] private Transform gfx;

        private Sequence flySequence;
        
        public override IObservable<Unit> StartFly(Vector3 localDirection)
        {
            // Killing the previous sequence first stops a second throw from stacking tweens on the
            // same transforms, and Kill does not run the old sequence's OnComplete.
            flySequence?.Kill();
            
            flySequence = DOTween.Sequence();

             // Each half-length tween with two Yoyo loops lasts flyTime in total. With flyTime 1
             // and upNess 0.3, the graphic reaches local y 0.3 at 0.5 s and is back at its start
             // at 1 s. DOScale with one float makes the scale uniform, based on the x component.
             flySequence.Append(transform.DOLocalMove(transform.localPosition + localDirection, flyTime)).
                Join(gfx.DOLocalMove(new Vector3(0,upNess,0), flyTime / 2).SetLoops(2, LoopType.Yoyo)).
                 Join(gfx.DOScale(gfx.localScale.x * scaling, flyTime / 2).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine))
                 .Join(shadow.DOScale(shadow.localScale.x * scaling, flyTime / 2).
                     SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine)).
                 OnComplete((() => OnComplete.OnNext(Unit.Default)));


            return OnComplete.AsObservable();
        }

        public override void StopFly()
        {
            flySequence?.Kill();
        }

        public override void Dispose()
        {
            flySequence?.Kill();
            
            OnComplete?.Dispose();
        }
    }
}
