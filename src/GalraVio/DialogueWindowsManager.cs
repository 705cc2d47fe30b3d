/*
 * Instantiates the dialogue window prefabs, keeps a registry of live DialogueWindow components,
 * and routes statements to them. Windows add and remove themselves from their own enable and
 * destroy callbacks. Callers look windows up by exact type. ShowStatement uses the reflection
 * helpers to find a method on the window's class marked ShowStatementMethodAttribute. That
 * method's parameters must match the runtime types of the statements; the first such method is
 * invoked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalteVelReflectionUtility;

namespace GalraVio
{
    /// <summary>
    /// Controls instantiating of windows for dialogue.
    /// </summary>
    public class DialogueWindowsManager : MonoBehaviour
    {
        #region Public and private fiels.

        [SerializeField]
        private List<GameObject> windowsToCreate;

        private static DialogueWindowsManager instance;

        private List<DialogueWindow> dialogueWindows = new List<DialogueWindow>();

        #endregion

        #region Properties.

        /// <summary>
        /// Singleton.
        /// </summary>
        public static DialogueWindowsManager Instance
        {
            get
            {
                // The static field is filled by a scene search on first access. It is filled again
                // after the referenced manager is destroyed, because a destroyed Unity object
                // compares equal to null.
                if (instance == null)
                {
                    instance = FindObjectOfType<DialogueWindowsManager>();
                }

                return instance;
            }
        }

        #endregion

        #region Unity methods.

        /// <summary>
        /// Called by unity. Do not allow several same managers.
        /// Creates windows.
        /// </summary>
        private void Awake()
        {
            // A live manager already exists, so this one neither takes over windows nor creates
            // prefabs.
            if (instance != null)
            {
                return;
            }

            // A destroyed manager compares as null; the windows it created are kept across loads, so they are taken over.
            if ((object)instance != null && instance.dialogueWindows.Exists(x => x != null))
            {
                dialogueWindows = instance.dialogueWindows;
                instance = this;
                return;
            }

            // Each non-null prefab is instantiated once and kept across scene loads. The created
            // windows reach the registry through DialogueWindow.OnEnable, not here.
            for (int i = 0; i < windowsToCreate.Count; ++i)
            {
                GameObject window = windowsToCreate[i];
                if (window == null)
                {
                    continue;
                }

                GameObject createdWindow = Instantiate(window);

                DontDestroyOnLoad(createdWindow);
            }
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Each DialogeWindow registers in this manager.
        /// </summary>
        public void RegisterDialogueWindow(DialogueWindow window)
        {
            // Duplicate registrations are ignored, so repeated enables leave one entry per window.
            if (dialogueWindows.Contains(window))
            {
                return;
            }

            dialogueWindows.Add(window);
        }

        /// <summary>
        /// Each DialogueWindow unregisters in this manger.
        /// </summary>
        public void UnregisterWindow(DialogueWindow window)
        {
            dialogueWindows.Remove(window);
        }

        /// <summary>
        /// Returns dialogue window with specified type.
        /// </summary>
        public DialogueWindow GetDialogueWindow(Type type)
        {
            // Types are compared exactly, so a subclass of the requested type does not match.
            // Returns the first registered match, or null.
            return dialogueWindows.Find(x => x.GetType() == type);
        }

        /// <summary>
        /// Just generic version of method above.
        /// </summary>
        public T GetDialogueWindow<T>() where T : DialogueWindow
        {
            // The as cast yields null instead of throwing when no window is found.
            return GetDialogueWindow(typeof(T)) as T;
        }

        /// <summary>
        /// Shows statement in window. Receives statement and author.
        /// </summary>
        public void ShowStatement(DialogueStatement authorStatement, DialogueStatement statement, DialogueWindow window)
        {
            if (statement == null)
            {
                return;
            }

            TypeDescriptor descriptor = ReflectionUtility.GetDescriptor(window.GetType());
            for (int i = 0; i < descriptor.MethodsInfo.MethodsCount; i++)
            {
                MethodDescriptor method = descriptor.MethodsInfo.GetMethodDescriptor(i);

                if (method.AttributesInfo.HasAttribute<ShowStatementMethodAttribute>(true))
                {
                    // Arity picks the form: two parameters (author, statement) when an author is
                    // passed, one parameter otherwise.
                    if ((authorStatement != null && method.ParametersCount != 2) || (authorStatement == null && method.ParametersCount != 1))
                    {
                        continue;
                    }

                    if (authorStatement != null)
                    {
                        // Declared parameter types must equal the runtime types exactly, so a
                        // method taking a base class of the statement is skipped.
                        if (method.GetParameterInfo(0).ParameterType == authorStatement.GetType() &&
                            method.GetParameterInfo(1).ParameterType == statement.GetType())
                        {
                            method.Info.Invoke(window, new object[] { authorStatement, statement });
                            // Only the first matching method runs. If none matches, the statement
                            // is not shown and nothing reports it.
                            break;
                        }
                    }
                    else
                    {
                        if (method.GetParameterInfo(0).ParameterType == statement.GetType())
                        {
                            method.Info.Invoke(window, new object[] { statement });
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
