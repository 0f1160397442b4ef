/*
 * A pooled speech bubble that types a phrase into a TextMeshPro field with a DOTween sequence.
 * IsWriting reports whether typing is under way. Spawning only moves it to the given position.
 */
using TMPro;
using UnityEngine;
using Zenject;
using DG.Tweening;
using Custom;

public class DialogueUI : MonoBehaviour, IPoolable<Vector3>
{
    public class Pool : MyMonoPool<Vector3, DialogueUI>
    {
    }

    [SerializeField] private TMP_Text phraseField;
    [SerializeField] private float speed = 2.8f;

    [HideInInspector] public bool IsWriting = false;
    public Tween TextTween;

    public void SetPhrase(string phrase)
    {
        // The field is cleared first so the tween types from empty. IsWriting turns true when the
        // tween plays and false only when it completes.
        phraseField.text = "";
        TextTween = SetText(phrase).OnPlay(() => IsWriting = true).OnComplete(() => IsWriting = false).Play();
    }

    public void UpdatePhrase(string phrase)
    {
        phraseField.text = phrase;
    }

    public Tween SetText(string phrase)
    {
        Sequence sequence = DOTween.Sequence();
        // The linear ease makes characters appear at an even rate.
        sequence.Append(phraseField.DOTMPText(phrase, speed).SetEase(Ease.Linear));

        return sequence;
    }

    public void OnDespawned()
    {
    }

    public void OnSpawned(Vector3 position)
    {
        transform.position = position;
    }
}
