/*
 * A collectible note. Start parses a JSON text asset into CollectableText and fills the listed
 * Text elements in order, refilling them when the language changes. Show freezes input and pulls
 * the canvas out to a full-screen overlay. Hide puts it back into the world using the parent, size
 * and transform saved in Start, then unfreezes input. The onShow and onHide events let other
 * components react to the switch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Localization;

namespace Collectibles
{
    public class Collectible : MonoBehaviour
    {
        [SerializeField]
        TextAsset textFile;
        [SerializeField]
        UnityEvent onShow;
        [SerializeField]
        UnityEvent onHide;
        public UnityEvent OnHide
        {
            get
            {
                return onHide;
            }
        }
        public UnityEvent OnShow
        {
            get
            {
                return onShow;
            }
        }

        /// <summary>
        /// Set by Show; Hide unfreezes input only once Show has run.
        /// </summary>
        bool inputFreezed;
        Rect initialRect;
        Vector3 initialScale;
        Vector3 initialPosition;
        Quaternion initialRotation;
        [SerializeField]
        List<Text> texts;
        CollectableText localizedTexts;
        Transform root;

        void Start()
        {
            // Without a file, the rest of the setup is skipped, leaving root, the saved layout and
            // the parsed strings unset.
            if (textFile == null)
            {
                Debug.LogError("File is not set for collectible " + name);
                return;
            }
            root = transform.parent;
            localizedTexts = JsonUtility.FromJson(textFile.text, typeof(CollectableText)) as CollectableText;
            SetTexts();
            // The world-space layout is captured once, before any Show changes it, so Hide can
            // restore it.
            initialRect = (transform as RectTransform).rect;
            initialScale = transform.localScale;
            initialPosition = transform.position;
            initialRotation = transform.rotation;
        }

        void OnEnable()
        {
            LocalizationManager.OnLanguageChanged.AddListener(SetTexts);
        }

        void OnDisable()
        {
            LocalizationManager.OnLanguageChanged.RemoveListener(SetTexts);
        }

        void SetTexts()
        {
            // Pairs Text i with string i, bounded by the shorter list: 3 Text elements and 5
            // strings fill 3.
            for (int i = 0; i < Mathf.Min(texts.Count, localizedTexts.Strings.Count); i++)
            {
                var ui = texts[i];
                if (ui == null)
                {
                    Debug.LogError("Null ui text " + name);
                    continue;
                }
                ui.text = localizedTexts.Strings[i];
            }
        }

        public void Show()
        {
            SetTexts();
            // Input is frozen before the canvas check, so it stays frozen even when no Canvas is
            // found.
            EventManager.Instance.FreezeInput(true);
            inputFreezed = true;
            var canvas = GetComponent<Canvas>();
            if (!canvas)
            {
                Debug.LogError("No canvas on collectible " + name);
                return;
            }
            // Unparents first so the reset values are world values; overlay mode then lays the
            // canvas over the screen.
            canvas.transform.SetParent(null);
            canvas.transform.position = Vector3.zero;
            canvas.transform.rotation = Quaternion.identity;
            canvas.transform.localScale = Vector3.one;
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            OnShow.Invoke();
        }

        public void Hide()
        {
            if (inputFreezed)
            {
                EventManager.Instance.FreezeInput(false);
            }
            var canvas = GetComponent<Canvas>();
            if (!canvas)
            {
                Debug.LogError("No canvas on collectible " + name);
                return;
            }
            canvas.transform.SetParent(root);
            canvas.renderMode = RenderMode.WorldSpace;
            var rect = transform as RectTransform;
            // The overlay mode resized the rect to the screen, so the saved width and height are
            // put back.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, initialRect.width);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialRect.height);
            canvas.transform.localScale = initialScale;
            // These are world values from Start, so the note returns to its starting spot in the
            // world.
            canvas.transform.position = initialPosition;
            canvas.transform.rotation = initialRotation;
            OnHide.Invoke();
        }
    }
}
