// A RectTransform's anchors, pivot, position and size in plain floats, captured for the settings save and restored from it.
using System;
using UnityEngine;

[Serializable]
public class SerializableRectTransform
{
    /// <summary>
    /// Each Vector2 is split into two float fields, so the class holds only primitive values.
    /// </summary>
    public float anchorMinX, anchorMinY;
    public float anchorMaxX, anchorMaxY;
    public float pivotX, pivotY;
    public float positionX, positionY;
    public float sizeX, sizeY;

    /// <summary>
    /// Leaves every field zero; applied unfilled, it gives a zero-size rect at the parent's
    /// bottom-left corner.
    /// </summary>
    public SerializableRectTransform()
    {
    }

    /// <summary>
    /// Copies the five values at the moment of the call; later changes to the RectTransform are not
    /// followed.
    /// </summary>
    public SerializableRectTransform(RectTransform rectTransform)
    {
        anchorMinX = rectTransform.anchorMin.x;
        anchorMinY = rectTransform.anchorMin.y;
        anchorMaxX = rectTransform.anchorMax.x;
        anchorMaxY = rectTransform.anchorMax.y;
        pivotX = rectTransform.pivot.x;
        pivotY = rectTransform.pivot.y;
        positionX = rectTransform.anchoredPosition.x;
        positionY = rectTransform.anchoredPosition.y;
        sizeX = rectTransform.sizeDelta.x;
        sizeY = rectTransform.sizeDelta.y;
    }

    /// <summary>
    /// The ref parameter is never reassigned, only its properties set; anchors and pivot come first
    /// so the stored position and size are read against them.
    /// </summary>
    public void SetupRectTransform(ref RectTransform rectTransform)
    {
        rectTransform.anchorMin = new Vector2(anchorMinX, anchorMinY);
        rectTransform.anchorMax = new Vector2(anchorMaxX, anchorMaxY);
        rectTransform.pivot = new Vector2(pivotX, pivotY);
        rectTransform.anchoredPosition = new Vector2(positionX, positionY);
        rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
    }
}
