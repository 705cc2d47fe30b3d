using UnityEngine;

namespace GalteVel
{
    /// <summary>
    /// Base class for all scripts with state machine.
    /// </summary>
    public class StateMachineOwner : MonoBehaviour, IStateMachineOwner
    {
        #region Public and private variables.

        [SerializeField]
        private StateMachine stateMachineBlueprint; // StateMachine presented in inspector.

        private StateMachine runtimeStateMachine; // Copy of state machine for script.

        #endregion

        #region Properties.

        /// <summary>
        /// Machine copy.
        /// </summary>
        public StateMachine RuntimeStateMachine
        {
            get
            {
                return runtimeStateMachine;
            }
        }

        /// <summary>
        /// Blueprint for creating copy.
        /// </summary>
        public StateMachine StateMachine
        {
            get
            {
                return stateMachineBlueprint;
            }
        }

        #endregion

        #region Methods.

        /// <summary>
        /// Creates state machine and begins execution.
        /// </summary>
        public void StartStateMachine()
        {
            try
            {
                if (stateMachineBlueprint != null && runtimeStateMachine == null)
                {
                    runtimeStateMachine = stateMachineBlueprint.Clone(gameObject); 
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                runtimeStateMachine = null;
            }
        }

        private void Start()
        {
            StartStateMachine();
        }

        private void Update()
        {
            if (RuntimeStateMachine != null)
            {
                RuntimeStateMachine.Update();
            }
        }

        #endregion
    }
}
