/*
 * Loops each assigned cloud sprite from its position to endX using a DOTween sequence. After each
 * pass the cloud gets a random sprite, and the next pass starts from startX.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class CloudController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer[] clouds;
    [SerializeField] private Sprite[] sprites;
    [SerializeField] private float speed = 5f;

    private float startX = -10f;
    private float endX = 10;

    private void Start()
    {
        foreach (var cloud in clouds)
        {
            // SetLoops(-1) makes the sequence repeat without end.
            BuildMoveClouds(cloud).Play().SetLoops(-1);
        }
    }

    private Tween BuildMoveClouds(SpriteRenderer cloud)
    {
        var sequence = DOTween.Sequence();
        // Duration is distance over speed: a cloud at x = 0 with speed 5 takes (10 - 0) / 5 = 2
        // seconds. It is computed once from the start position, so later passes from startX cover
        // 20 units in those same 2 seconds.
        var time = (endX - cloud.transform.position.x) / speed;
        var firstLoop = true;

        sequence.AppendCallback(() =>
        {
            // On the first pass the cloud starts from its scene position; on later passes it is
            // reset to startX before it moves.
            if (!firstLoop)
            {
                cloud.transform.position = new Vector3(startX, cloud.transform.position.y);
            }
        });
        sequence.Append(cloud.transform.DOMoveX(endX, time).SetEase(Ease.Linear));
        sequence.AppendCallback(() =>
        {
            cloud.sprite = sprites[Random.Range(0, sprites.Length)];
            firstLoop=false;
        });

        return sequence;
    }
}
