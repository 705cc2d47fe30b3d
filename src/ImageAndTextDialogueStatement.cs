/*
 * Dialogue text statement that also carries a sprite, set in the inspector and exposed read-only.
 */
using UnityEngine;
using GalraVio;

[GalteVel.MenuLocation("Dialogue system/Image and text statement")]
public class ImageAndTextDialogueStatement : DialogueTextStatement
{
    [SerializeField]
    private Sprite sprite;
    public Sprite Sprite
    {
        get
        {
            return sprite;
        }
    }
}
