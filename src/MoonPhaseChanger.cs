/*
 * Each frame, while the object points far enough downward, picks a moon texture from the phases
 * list by the month progress of the scene's TimeController.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoonPhaseChanger : MonoBehaviour
{
    [SerializeField]
    private List<Texture2D> phases = new List<Texture2D>();

    private TimeController timeController;

    private MeshRenderer renderer;

    private void Start()
    {
        renderer = GetComponent<MeshRenderer>();
        timeController = FindObjectOfType<TimeController>();
    }

    private void Update()
    {
        if (transform.forward.y > -0.3f)
        {
            return;
        }

        var t = (float)timeController.NormalizedTimeOfMounth;

        // Month progress 0..1 is spread across the list, so with 8 phases t = 0.4 gives round(2.8)
        // = 3.
        int phaseId = Mathf.RoundToInt(t * (phases.Count - 1));
        renderer.material.mainTexture = phases[phaseId];
    }
}
