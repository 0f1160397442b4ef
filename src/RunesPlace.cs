/*
 * Lays out rune views as children of this object in rows of lineCount, spaced by spacing in local
 * coordinates.
 */
using Modifiers.Runes;
using UnityEngine;
using Zenject;

public class RunesPlace : MonoBehaviour
{
    [SerializeField] private float spacing;
    [SerializeField] private int lineCount = 3;
    
    [Inject]
    private RuneView.Factory runeFactory;
    
    public void PlaceRunes(System.Type[] runeTypes)
    {
        var runePos = Vector2.zero;

        runeTypes.ForEach(x =>
        {
            var rune = CreateRune(x);
            rune.transform.localPosition = runePos * spacing;
            runePos.x++;

            // Wraps to the next row after lineCount runes. With lineCount 3 and spacing 1, the
            // positions are (0,0), (1,0), (2,0), then (0,1).
            if (Mathf.Abs(runePos.x - lineCount) < Mathf.Epsilon)
            {
                runePos.x = 0;
                runePos.y++;
            }
        });
    }

    private GameObject CreateRune(System.Type runeType)
    {
        var rune = runeFactory.CreateConcreteRune(runeType);
        rune.transform.SetParent(transform, false);
        return rune.gameObject;
    }
}
