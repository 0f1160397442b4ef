/*
 * An editor-created asset that holds a helmet's front and back sprites for read-only use.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Helmet0", menuName = "PlayerSkins/Helmet")]
public class Helmet : ScriptableObject
{
    [SerializeField] protected Sprite frontSprite;
    [SerializeField] protected Sprite backSprite;

    public Sprite FrontSprite => frontSprite;
    public Sprite BackSprite => backSprite;
} 
