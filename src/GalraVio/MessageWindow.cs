// Dialogue window that writes statements as text lines into its content panel and sizes its panels to their lines.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraVio
{
    /// <summary>
    /// Lines are plain child objects of contentPanel carrying a Text and a
    /// DialogueStatementSizeProvider. Update re-measures the panel every frame.
    /// </summary>
    public class MessageWindow : DialogueWindow, IOnFinishDialogueHandler
    {
        #region Public and private fields.

        [SerializeField]
        protected RectTransform contentPanel; // Panel holding the shown lines.

        [SerializeField]
        protected Font textFont; // Font of the shown lines.

        [SerializeField]
        protected float spacing = 5.0f; // Space between lines.

        [SerializeField]
        private UnityEvent onShow;

        [SerializeField]
        private UnityEvent onHide;

        /// <summary>
        /// Starts true, but Awake hides the window without raising onHide.
        /// </summary>
        private bool isVisible = true;

        #endregion

        #region Properties.

        public override UnityEvent OnShow
        {
            get
            {
                return onShow;
            }
        }

        public override UnityEvent OnHide
        {
            get
            {
                return onHide;
            }
        }

        /// <summary>
        /// Shows or hides the window through its canvas group, so it keeps its state while hidden.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                return isVisible;
            }

            set
            {
                // changed is read before ApplyVisibility overwrites isVisible. The canvas group is
                // always reapplied, but events fire only on a real change; setting false while
                // hidden raises nothing.
                bool changed = isVisible != value;
                ApplyVisibility(value);

                if (!changed)
                {
                    return;
                }
                if (value)
                {
                    onShow.Invoke();
                }
                else
                {
                    onHide.Invoke();
                }
            }
        }

        #endregion

        #region Unity methods.

        /// <summary>
        /// The window stays hidden until a dialogue shows it.
        /// </summary>
        protected virtual void Awake()
        {
            // Calls ApplyVisibility directly, so no onHide listener runs at startup.
            ApplyVisibility(false);
        }

        /// <summary>
        /// Keeps the content panel as high as its lines.
        /// </summary>
        protected virtual void Update()
        {
            // Running every frame picks up lines added, removed or deactivated elsewhere.
            RecalculateHeight(contentPanel);
        }

        private void ApplyVisibility(bool visible)
        {
            isVisible = visible;

            // A CanvasGroup is added on first use if the object has none.
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = gameObject.AddComponent<CanvasGroup>();
            }
            // A hidden window stays active and keeps updating, but it cannot be seen, clicked or
            // receive raycasts.
            group.alpha = visible ? 1.0f : 0.0f;
            group.interactable = visible;
            group.blocksRaycasts = visible;
        }

        #endregion

        #region Statements.

        [ShowStatementMethod]
        public void ShowTextStatement(DialogueTextStatement statement)
        {
            // These overloads pass spacing as the line's extra height, on top of the spacing
            // RecalculateHeight adds between lines. The overloads without an author pass null and
            // turn the author prefix off.
            Show(null, statement, contentPanel, false, true, spacing);
        }

        [ShowStatementMethod]
        public void ShowTextStatement(DialogueTextStatement author, DialogueTextStatement statement)
        {
            Show(author, statement, contentPanel, true, true, spacing);
        }

        [ShowStatementMethod]
        public void ShowImageAndTextStatement(ImageAndTextDialogueStatement statement)
        {
            // The image is added as a child of the returned line and does not change the line's
            // height.
            AddImage(Show(null, statement, contentPanel, false, true, spacing), statement.Sprite);
        }

        [ShowStatementMethod]
        public void ShowImageAndTextStatement(DialogueTextStatement author, ImageAndTextDialogueStatement statement)
        {
            AddImage(Show(author, statement, contentPanel, true, true, spacing), statement.Sprite);
        }

        /// <summary>
        /// Adds a line with the statement's localized text (after its author's name when asked) under the panel.
        /// Its height is the size provider's height plus the additional heights; the panel is resized when asked.
        /// </summary>
        public GameObject Show(DialogueTextStatement author, DialogueTextStatement statement, RectTransform panel, bool showAuthor, bool resizePanel, float additionalHeight, float additionalSpace = 0.0f)
        {
            // A null statement yields a line with null text. The "Author: " prefix is added only
            // when the author's localized text is non-empty, e.g. "Guard" and "Halt" give "Guard:
            // Halt".
            string line = statement != null ? statement.Localized : null;
            string authorName = showAuthor && author != null ? author.Localized : null;
            if (!string.IsNullOrEmpty(authorName))
            {
                line = authorName + ": " + line;
            }

            // Created with a RectTransform so it can be parented to the UI panel without keeping
            // world position.
            GameObject statementGameObject = new GameObject("Statement", typeof(RectTransform));
            RectTransform rectTransform = statementGameObject.GetComponent<RectTransform>();
            rectTransform.SetParent(panel, false);

            Text text = statementGameObject.AddComponent<Text>();
            text.font = textFont;
            text.text = line;

            DialogueStatementSizeProvider sizeProvider = statementGameObject.AddComponent<DialogueStatementSizeProvider>();
            // The provider's Height is raised by both extras, and the line's rect is set to the
            // result. RecalculateHeight reads the provider's Height when it sums the panel.
            sizeProvider.Height += additionalHeight + additionalSpace;
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeProvider.Height);

            if (resizePanel)
            {
                RecalculateHeight(panel);
            }

            return statementGameObject;
        }

        private void AddImage(GameObject statementGameObject, Sprite sprite)
        {
            GameObject imageGameObject = new GameObject("Image", typeof(RectTransform));
            imageGameObject.transform.SetParent(statementGameObject.transform, false);
            imageGameObject.AddComponent<Image>().sprite = sprite;
        }

        #endregion

        #region Panels.

        /// <summary>
        /// Sets the panel's height to the sum of its lines' heights and the spacing between them, and returns it.
        /// </summary>
        public float RecalculateHeight(RectTransform panel)
        {
            if (panel == null)
            {
                return 0.0f;
            }

            float height = 0.0f;
            int count = 0;
            for (int i = 0; i < panel.childCount; i++)
            {
                Transform child = panel.GetChild(i);
                // Inactive lines add neither height nor spacing.
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }

                DialogueStatementSizeProvider sizeProvider = child.GetComponent<DialogueStatementSizeProvider>();
                RectTransform childRect = child as RectTransform;
                // Prefers the size provider, then the rect height. A child with neither adds 0 but
                // still counts toward spacing.
                height += sizeProvider != null ? sizeProvider.Height : childRect != null ? childRect.rect.height : 0.0f;
                count++;
            }
            if (count > 1)
            {
                // Spacing goes only between lines. Three lines of 20 with spacing 5 give 60 + 10 =
                // 70.
                height += spacing * (count - 1);
            }

            panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            return height;
        }

        /// <summary>
        /// Destroys the panel's lines.
        /// </summary>
        public void Clear(RectTransform panel)
        {
            if (panel == null)
            {
                return;
            }

            // Walks backwards because each child leaves the panel during the loop. Unparenting
            // first drops childCount at once, whereas Destroy takes effect later in the frame;
            // this keeps a same-frame RecalculateHeight from counting them.
            for (int i = panel.childCount - 1; i >= 0; i--)
            {
                GameObject child = panel.GetChild(i).gameObject;
                child.transform.SetParent(null);
                Destroy(child);
            }
            panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);
        }

        public override void Clear()
        {
            Clear(contentPanel);
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void OnDialogueFinish()
        {
        }

        #endregion
    }
}
