/*
 * State machine actions that drive dialogue windows, found through DialogueWindowsManager.Instance
 * or the owning DialogueStateMachine's selected window. The visibility actions share ChangeState,
 * which resolves a window type reference located in Initialize and sets IsVisible;
 * ShowWindowAction, HideWindowAction and ChangeWindowVisibilityState differ only in the flag they
 * pass on enter. ShowStatement pushes its statements through the manager into a window, and
 * FinishDialogue hides, clears and notifies the selected window. ShowVariant calls an attributed
 * window method by reflection, keeps the delegate it returns, and reports readiness once the
 * window's callback fires, which lets a DialogueNodeExit leave.
 */
using System.Collections.Generic;
using UnityEngine;
using GalteVel;
using GalteVelReflectionUtility;


namespace GalraVio
{
    /// <summary>
    /// Shared base for actions that show or hide the window chosen by a window type reference
    /// variable.
    /// </summary>
    public abstract class ChangeDialogueWindowVisibilityStateAction : DialogueStatementAction, IInitializableStateMachineObject
    {
        [SerializeField]
        DialogueWindowTypeReferenceVariable dialogueWindowType;

        protected ChangeDialogueWindowVisibilityStateAction()
        {
        }

        public void Initialize()
        {
            // Initialize replaces the serialized reference with the first
            // DialogueWindowTypeReferenceVariable found in the owner, since the predicate accepts
            // every candidate.
            dialogueWindowType = Owner.Find<DialogueWindowTypeReferenceVariable>(x => true);
        }

        public void ChangeState(bool state)
        {
            Debug.Log("GALTEVEL Showing window");

            // Each link of the reference chain is checked in order; the first missing one logs an
            // error and leaves every window unchanged.
            if (dialogueWindowType == null || dialogueWindowType.Reference == null ||
                dialogueWindowType.Reference.Descriptor == null || dialogueWindowType.Reference.Descriptor.Type == null)
            {
                Debug.LogError("No window type to show");
                return;
            }

            DialogueWindowsManager manager = DialogueWindowsManager.Instance;
            if (manager == null)
            {
                Debug.LogError("No dialogue windows manager on the scene");
                return;
            }

            // The manager looks the window up by the descriptor's runtime type; a null result
            // means no window of that type is registered with it.
            DialogueWindow window = manager.GetDialogueWindow(dialogueWindowType.Reference.Descriptor.Type);
            if(window == null)
            {
                Debug.LogError("No window of type "+ dialogueWindowType.Reference.Descriptor.Type.Name + " are presented in the scene");
                return;
            }

            window.IsVisible = state;
        }
    }

    [MenuLocation("Dialogue system/Windows management/Change window visibility state")]
    public class ChangeWindowVisibilityState : ChangeDialogueWindowVisibilityStateAction, IAction, IOnEnterHandler
    {
        [SerializeField]
        private BoolVariable setVisible;

        public ChangeWindowVisibilityState()
        {
        }

        public void OnEnter(Transition transition)
        {
            // An unset flag variable hides the window rather than showing it.
            if(setVisible == null)
            {
                ChangeState(false);
                return;
            }

            ChangeState(setVisible.BoolValue);
        }
    }

    [MenuLocation("Dialogue system/Finish dialogue")]
    public class FinishDialogue : GalteVel.Action, IAction, IOnEnterHandler
    {
        public FinishDialogue()
        {
        }

        public void OnEnter(Transition transition)
        {
            // The owner is cast to DialogueStateMachine and its currently selected window is
            // finished; with no selected window the action does nothing.
            DialogueWindow window = (Owner as DialogueStateMachine).SelectedWindow;

            if (window == null)
                return;

            // The window is hidden and cleared before the finish handler runs, so a handler sees
            // an already emptied window.
            window.IsVisible = false;
            window.Clear();

            // Notification is optional: only windows that implement IOnFinishDialogueHandler are
            // told the dialogue ended.
            IOnFinishDialogueHandler finishDialogueHandler = window as IOnFinishDialogueHandler;
            if (finishDialogueHandler != null)
                finishDialogueHandler.OnDialogueFinish();
        }
    }

    [MenuLocation("Dialogue system/Windows management/Hide window")]
    public class HideWindowAction : ChangeDialogueWindowVisibilityStateAction, IAction, IOnEnterHandler
    {
        public HideWindowAction()
        {
        }

        public void OnEnter(Transition transition)
        {
            ChangeState(false);
        }
    }

    /// <summary>
    /// Displays an author and a list of statements in one window when its state is entered.
    /// </summary>
    [MenuLocation("Dialogue system/Show statement")]
    public class ShowStatement : DialogueStatementAction, IAction, IOnEnterHandler, IInitializableStateMachineObject
    {
        [SerializeField]
        private DialogueWindowTypeReference windowType;
        [SerializeField]
        private DialogueStatement author;
        [SerializeField]
        private List<DialogueStatement> statements;

        public ShowStatement()
        {
        }

        /// <summary>
        /// The count includes null entries, such as the placeholder slot Initialize adds.
        /// </summary>
        public int StatementsCount { get { return statements.Count; } }

        public DialogueStatement GetStatement(int index)
        {
            // Out-of-range indices return null instead of throwing, so
            // GetStatement(StatementsCount) is null rather than an exception.
            if (index < 0 || index >= statements.Count)
                return null;

            return statements[index];
        }

        public void Initialize()
        {
            // Initialize resets the list to a single null slot and, for a DialogueStateMachine
            // owner, takes the machine's default author, overwriting any serialized values.
            statements = new List<DialogueStatement>();
            statements.Add(null);

            if(Owner is DialogueStateMachine)
            {
                author = (Owner as DialogueStateMachine).DefaultStatementAuthor;
            }
        }

        public void OnEnter(Transition transition)
        {
            DialogueWindowsManager manager = DialogueWindowsManager.Instance;
            if (manager == null)
            {
                Debug.LogError("No dialogue system windows manager on the scene");
                return;
            }

            DialogueWindow window = null;
            // With no usable type reference the DialogueStateMachine's selected window is used,
            // and with one the manager is asked for that type; an owner that is not a
            // DialogueStateMachine and has no type reference gets no window.
            if (Owner is DialogueStateMachine && (windowType == null || windowType.Descriptor == null))
                window = (Owner as DialogueStateMachine).SelectedWindow;
            else if (windowType != null && windowType.Descriptor != null)
                window = DialogueWindowsManager.Instance.GetDialogueWindow(windowType.Descriptor.Type);

            if (window == null)
            {
                Debug.LogError("No selected window");
                return;
            }

            // Statements go to the manager one by one in list order, with the same author and
            // window, null entries included.
            for (int i = 0; i < statements.Count; i++)
            {
                DialogueStatement statement = statements[i];
                manager.ShowStatement(author, statement, window);
            }
        }
    }

    /// <summary>
    /// Exit action that offers one statement as a selectable variant in a window and becomes ready
    /// once the window reports it was picked.
    /// </summary>
    public class ShowVariant : DialogueExitAction, IAction, IOnEnterHandler, IOnExitHandler, IInitializableStateMachineObject
    {
        [SerializeField]
        private DialogueWindowTypeReference windowType;
        [SerializeField]
        private DialogueStatement authorStatement;
        [SerializeField]
        private DialogueStatement statement;

        /// <summary>
        /// Delegate returned by the window's display method; OnExit calls it with wasSelected and
        /// then drops it.
        /// </summary>
        private System.Action<bool> deleteAction;
        /// <summary>
        /// Set only by the callback handed to the window, and reset on each enter.
        /// </summary>
        private bool wasSelected;

        public ShowVariant()
        {
        }

        public DialogueStatement Statement { get { return statement; } }

        /// <summary>
        /// The owning DialogueNodeExit lets no transition through until this turns true.
        /// </summary>
        public override bool IsReady
        {
            get
            {
                return wasSelected;
            }
        }

        public void OnEnter(Transition transition)
        {
            // Reset first so a selection from an earlier visit does not make the exit ready at
            // once.
            wasSelected = false;

            DialogueWindow window = null;
            if (Owner is DialogueStateMachine && (windowType == null || windowType.Descriptor == null))
                window = (Owner as DialogueStateMachine).SelectedWindow;
            else if (windowType != null && windowType.Descriptor != null)
                window = DialogueWindowsManager.Instance.GetDialogueWindow(windowType.Descriptor.Type);

            if (window == null)
            {
                Debug.LogError("No window to show variant");
                return;
            }

            // Without a statement nothing is shown and wasSelected stays false, so the exit stays
            // blocked.
            if (Statement == null)
                return;
            bool found = false;

            // The window's methods are scanned through reflection descriptors; only those marked
            // with ShowVariantMethodAttribute, inherited attributes included, are candidates.
            TypeDescriptor windowTypeDescriptor = ReflectionUtility.GetDescriptor(window.GetType());
            for (int i = 0; i < windowTypeDescriptor.MethodsInfo.MethodsCount; i++)
            {
                MethodDescriptor methodDescriptor = windowTypeDescriptor.MethodsInfo.GetMethodDescriptor(i);

                if (!methodDescriptor.AttributesInfo.HasAttribute<ShowVariantMethodAttribute>(true))
                    continue;

                // Arity must match the author case: two parameters (statement, UnityAction) with
                // no author, or three (author, statement, UnityAction) with one.
                if ((authorStatement == null && methodDescriptor.ParametersCount != 2) ||
                    (authorStatement != null && methodDescriptor.ParametersCount != 3))
                    continue;
                if (authorStatement == null)
                {
                    // Parameters must accept the runtime statement type, and the last must be
                    // exactly UnityAction; a candidate of the right arity that fails this logs an
                    // error and the scan continues.
                    if (methodDescriptor.GetParameterInfo(0).ParameterType.IsAssignableFrom(Statement.GetType()) && 
                        methodDescriptor.GetParameterInfo(1).ParameterType == typeof(UnityEngine.Events.UnityAction))
                    {
                        // The callback sets wasSelected; the return value is kept only if it is an
                        // Action<bool>, otherwise deleteAction ends up null.
                        deleteAction = methodDescriptor.Info.Invoke(window, new object[] {
                            Statement,
                            new UnityEngine.Events.UnityAction(delegate ()
                            {
                                wasSelected = true;
                            })
                        }) as System.Action<bool>;
                        found = true;
                        break;
                    }
                    else
                        Debug.LogError("No matching display method for statement variant of type " + Statement.GetType().Name + " in window of type" + window.GetType().Name);
                }
                else if(authorStatement != null)
                {
                    if (methodDescriptor.GetParameterInfo(0).ParameterType.IsAssignableFrom(authorStatement.GetType()) &&
                        methodDescriptor.GetParameterInfo(1).ParameterType.IsAssignableFrom(Statement.GetType()) &&
                        methodDescriptor.GetParameterInfo(2).ParameterType == typeof(UnityEngine.Events.UnityAction))
                    {
                        deleteAction = methodDescriptor.Info.Invoke(window, new object[] {
                            authorStatement,
                            Statement,
                            new UnityEngine.Events.UnityAction(delegate ()
                            {
                                wasSelected = true;
                            })
                        }) as System.Action<bool>;
                        found = true;
                        break;
                    }
                    else
                        Debug.LogError("No matching display method for statement variant of type " + authorStatement.GetType().Name + Statement.GetType().Name + " in window of type" + window.GetType().Name);
                }
            }

            // This error is logged when no candidate matched, in addition to any per-candidate
            // errors above.
            if (!found)
            {
                Debug.LogError("Not found matching method for dialogue statement");
            }
        }

        public void OnExit(Transition transition)
        {
            // The window's cleanup delegate learns whether this variant was picked: true after the
            // callback fired, false if the state was left without it.
            if(deleteAction != null)
            {
                deleteAction(wasSelected);
            }
            deleteAction = null;
        }

        public void Initialize()
        {
            // A missing author is filled from the owner's DefaultVariantAuthor, so the
            // two-parameter display path applies only when that default is also null.
            if(authorStatement == null)
            {
                authorStatement = (Owner as DialogueStateMachine).DefaultVariantAuthor;
            }
        }
    }

    [MenuLocation("Dialogue system/Windows management/Show window")]
    public class ShowWindowAction : ChangeDialogueWindowVisibilityStateAction, IAction, IOnEnterHandler
    {
        public ShowWindowAction()
        {
        }

        public void OnEnter(Transition transition)
        {
            ChangeState(true);
        }
    }
}
