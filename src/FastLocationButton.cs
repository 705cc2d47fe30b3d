/*
 * Fills a fast-travel button from a map entry point, setting its localized label and its picture.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization;

public class FastLocationButton : MonoBehaviour {
    [SerializeField]
    private RawImage image;

    public void Init(GlobalMapEntryPoint entry)
    {
        TextLocalizator loc = GetComponentInChildren<TextLocalizator>();

        // Without a TextLocalizator child the method returns early, so the image is left unset as
        // well.
        if(!loc)
            return;

        loc.LocalizedString = entry.PointName;
        image.texture = entry.Image;
    }

}
