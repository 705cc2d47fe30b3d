/*
 * Swaps the material of the listed Images as a Collectible on this object or its children is shown
 * and hidden: the UI material while shown, the world material otherwise. It starts with the world
 * material on enable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectibleMaterialSwitcher : MonoBehaviour
{
    [SerializeField]
    Material worldMaterial;
    [SerializeField]
    Material uiMaterial;
    [SerializeField]
    List<Image> images;

    void OnEnable()
    {
        var collectible = GetComponentInChildren<Collectibles.Collectible>();
        collectible.OnShow.AddListener(OnShow);
        collectible.OnHide.AddListener(OnHide);
        SetWorldMaterial();
    }

    void OnDisable()
    {
        var collectible = GetComponentInChildren<Collectibles.Collectible>();
        collectible.OnShow.RemoveListener(OnShow);
        collectible.OnHide.RemoveListener(OnHide);
    }

    void OnShow()
    {
        SetMaterialForAll(uiMaterial);
    }

    void OnHide()
    {
        SetWorldMaterial();
    }

    void SetWorldMaterial()
    {
        SetMaterialForAll(worldMaterial);
    }

    void SetMaterialForAll(Material material)
    {
        for (int i = 0; i < images.Count; i++)
        {
            var image = images[i];
            // Null entries in the list are skipped.
            if (image)
            {
                image.material = material;
            }
        }
    }
}
