/*
 * Drives a single quest title row in the UI. SetTitle fills the text and later sizes the layout,
 * and SetUI picks a show or hide path by QuestStatus, running DOTween sequences and playing FMOD
 * sound events. SetAudioManager has to be called before SetUI or any show animation, because
 * PlayAudio uses that manager. Both hide paths end by destroying the whole game object, either at
 * once or after the fade-out finishes.
 */
using DG.Tweening;
using Managers;
using Models;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestUIElement : MonoBehaviour
{
    [SerializeField] private TMP_Text questTitle;
    [SerializeField] private CanvasGroup questTitleGroup;
    [SerializeField] private float tweenDuration = 0.5f;
    [SerializeField] private float startPosX = 500f;
    [SerializeField] private LayoutElement layoutElement;
    [SerializeField] private Color passColor;
    [SerializeField] private Color failColor;

    private AudioManagerFmod audioManager;
    /// <summary>
    /// SetUI stores this so the delayed open sound in BuildShow can pick the main or side variant.
    /// </summary>
    private bool isMainQuest;

    public void SetAudioManager(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }
    public void SetTitle(string text)
    {
        questTitle.text = text;
        // Waits for the end of the frame so the text has its laid-out rect before that height is
        // copied.
        StartCoroutine(SetHeight());
    }
    public void SetUI(QuestStatus status, bool isMainQuest = false)
    {
        var sound = "";
        this.isMainQuest = isMainQuest;

        // Statuses without a case here change nothing.
        switch (status)
        {
            case QuestStatus.Completed:
                PlayHide(status);
                sound = isMainQuest ? "UI/Quests/MainQuestCompleted" : "UI/Quests/SideQuestCompleted";
                PlayAudio(sound);
                break;
            case QuestStatus.Failed:
                PlayHide(status);
                // A failure plays the side-quest sound whether or not this element is the main
                // quest.
                PlayAudio("UI/Quests/SideQuestFailed");
                break;
            case QuestStatus.HideWithoutAnimation:
                PlayHide(status, false);
                break;
            case QuestStatus.ShowWithAnimation:
                PlayInit();
                break;
            case QuestStatus.ShowWithoutAnimation:
                PlayInit(false);
                break;
        }     
    }

    private void PlayInit(bool withAnimaton = true)
    {
        // Without animation, the final visible state is applied directly: fully opaque and at the
        // local origin.
        if (withAnimaton) BuildShow().Play();
        else
        {
            questTitleGroup.alpha = 1;
            questTitle.transform.localPosition = Vector3.zero;
        }
    }
    private void PlayHide(QuestStatus status, bool withAnimaton = true)
    {
        if (withAnimaton)
        {
            // Completed tints with passColor. Any other status that reaches the animated path,
            // which here is only Failed, uses failColor.
            var color = status == QuestStatus.Completed ? passColor : failColor;
            BuildHide(color).Play();
        }
        else
        {
            // Hiding without animation destroys the element immediately. QuestUIPanel relies on
            // this when it replaces an old element.
            Destroy(gameObject);
        }
    }

    private Tween BuildShow()
    {
        var sequence = DOTween.Sequence();
        // The element stays hidden for 1.5 s before the fade-in starts. The open sound is placed
        // as a callback after the fade.
        sequence.AppendInterval(1.5f);
        sequence.Append(questTitleGroup.DOFade(1, tweenDuration).From(0));
        sequence.AppendCallback(() =>
        {
            var sound = isMainQuest ? "UI/Quests/MainQuestOpen" : "UI/Quests/SideQuestOpen";
            PlayAudio(sound);
        });
        // Join runs the slide from startPosX to 0 in parallel with the most recently placed step
        // instead of after it.
        sequence.Join(questTitle.transform.DOLocalMoveX(0, tweenDuration).From(startPosX));
        return sequence;
    }
    private Tween BuildHide(Color color)
    {
        var sequence = DOTween.Sequence();

        // With the default 0.5 s duration: the tint runs from 0 to 0.5 s, the title holds until
        // 1.0 s, then it slides out to startPosX while fading to 0 until 1.5 s, and finally the
        // object is destroyed.
        sequence.Append(questTitle.DOColor(color, tweenDuration));
        sequence.AppendInterval(tweenDuration);
        sequence.Append(questTitle.transform.DOLocalMoveX(startPosX, tweenDuration).From(Vector3.zero));
        sequence.Join(questTitleGroup.DOFade(0, tweenDuration).From(1));
        sequence.AppendCallback(() => Destroy(gameObject));
        return sequence;
    }

    private IEnumerator SetHeight()
    {
        yield return new WaitForEndOfFrame();
        // Copies the rendered title height into the layout element so multi-line titles get room
        // in the container.
        layoutElement.preferredHeight = questTitle.rectTransform.rect.height;
    }

    private void PlayAudio(string audioKey)
    {
        var fmodData = new FmodAudioData(audioKey, transform);
        audioManager.Play(fmodData);
    }
}
