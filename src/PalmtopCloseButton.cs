/*
 * Makes the close button step back one level per click: an open quest description is hidden first;
 * otherwise an active page is closed and the main page is shown; otherwise the enclosing Palmtop
 * closes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PalmtopCloseButton : MonoBehaviour
{
    [SerializeField] private List<GameObject> pages;
    [SerializeField] private GameObject mainPage;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            var descriptionPanel = FindObjectOfType<QuestDescriptionPanel>();

            if(descriptionPanel.IsVisible)
            {
                descriptionPanel.Hide();
                return;
            }

            // Scanning from the end means only the last active page in the list is closed per
            // click.
            for(int i=pages.Count - 1;i>=0;i--)
            {
                if(pages[i].activeSelf)
                {
                    pages[i].gameObject.SetActive(false);
                    mainPage.gameObject.SetActive(true);
                    return;
                }
            }

            GetComponentInParent<Palmtop>().Close();
        });
    }

}
