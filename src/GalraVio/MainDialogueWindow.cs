using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraVio
{
    /// <summary>
    /// Main component of dialogue. Reacts to main dialogue events,
    /// updates its contents and send that dialogue is finished for handling.
    /// </summary>
    public class MainDialogueWindow : MessageWindow
    {
        #region Public and private fields.

        private int variantsCount;

        [SerializeField]
        private RectTransform variantPanel; // Panel for containing variants.

        [SerializeField]
        private UnityEvent onDialogueFinished; // Event that will be invoked when dialogue is finished.

        [SerializeField]
        private float additionalResponseSize = 20.0f; // Additional height for responses.

        [SerializeField]
        private float responseSpaceSize = 5.0f; // Additional height for responses.

        #endregion

        #region Properties.

        /// <summary>
        /// Called externally by dialogaue system, whenever dialogue is finished.
        /// </summary>
        public UnityEvent OnDialogueFinished
        {
            get
            {
                return onDialogueFinished;
            }
        }

        #endregion

        #region Unity methods.

        /// <summary>
        /// Initializes panel sizes.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            contentPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);
            variantPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0.0f);
        }

        /// <summary>
        /// Clears the variants panel when enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            Clear(variantPanel);
            variantsCount = 0;
        }

        #endregion

        #region Abstract methods implementation.

        [ShowVariantMethod]
        public Action<bool> ShowTextVariant(DialogueTextStatement statement, UnityAction onSelected)
        {
            return ShowTextVariant(null, statement, onSelected);
        }
        /// <summary>
        /// Shows new variant in panel.
        /// </summary>
        [ShowVariantMethod]
        public Action<bool> ShowTextVariant(DialogueTextStatement autor, DialogueTextStatement statement, UnityAction onSelected)
        {
            GameObject statementGameObject = Show(null, statement, variantPanel, true, true, additionalResponseSize, responseSpaceSize);

            //adding event trigger for selecting
            EventTrigger trigger = statementGameObject.AddComponent<EventTrigger>();

            if (onSelected != null)
            {
                EventTrigger.Entry selectEntry = new EventTrigger.Entry();
                selectEntry.eventID = EventTriggerType.PointerClick;
                selectEntry.callback.AddListener((EventTriggerType) =>
                {
                    onSelected.Invoke();
                });

                trigger.triggers.Add(selectEntry);
            }

            variantsCount++;

            // Returned action removes the variant and, if it was selected, shows it in content panel.
            return delegate (bool wasSelected)
            {
                //resetting variant
                Text text = statementGameObject.GetComponent<Text>();
                text.font = textFont;

                //destroying it
                statementGameObject.transform.SetParent(null);
                Destroy(statementGameObject);

                //updating panel size
                variantPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RecalculateHeight(variantPanel));

                variantsCount--;

                //when no variants left, clear panel
                if (variantsCount == 0)
                {
                    Clear(variantPanel);
                }

                //showing selected variant
                if (wasSelected)
                {
                    Show(autor, statement, contentPanel, true, true, spacing);
                }
            };
        }

        #endregion

        #region Virtual methods.

        /// <summary>
        /// Updates variants panel layout each frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            variantPanel.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
            variantPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RecalculateHeight(variantPanel));
        }

        public override void Clear()
        {
            base.Clear();

            Clear(variantPanel);
            variantsCount = 0;
        }

        public override void OnDialogueFinish()
        {
            base.OnDialogueFinish();

            onDialogueFinished.Invoke();
        }

        #endregion
    }
}
