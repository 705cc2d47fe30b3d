// Anchors, pivot, position and size set in the inspector, applied to a RectTransform.
using System;
using UnityEngine;

[Serializable]
public class RectTransformData
{
    public Vector2 anchorMin;
    public Vector2 anchorMax;
    public Vector2 pivot;
    public Vector2 anchoredPosition;
    public Vector2 sizeDelta;

    public void SetupRectTransform(ref RectTransform rectTransform)
    {
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
        rectTransform.pivot = pivot;
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.sizeDelta = sizeDelta;
    }
}
