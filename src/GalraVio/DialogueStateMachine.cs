/*
 * Dialogue asset state machine. On creation it builds two default author variables, a root layer
 * group holding a dialogue layer and an event layer, and a root variables group. It then takes the
 * first free "Dialogue N" ID. The overrides keep both default authors out of collection and out of
 * in-place variable handling. The clone hook points those fields at the copies, so a cloned
 * machine refers to its own authors.
 */
using System;
using UnityEngine;
using GalteVel;

namespace GalraVio
{
    public class DialogueStateMachine : StateMachine
    {
        [SerializeField]
        private string dialogueID;
        public string DialogueID { get { return dialogueID; } }

        /// <summary>
        /// Chosen at runtime and not serialized, so it starts null each time the asset is loaded.
        /// </summary>
        private DialogueWindow selectedWindow;
        public DialogueWindow SelectedWindow { get { return selectedWindow; } set { selectedWindow = value; } }

        [SerializeField]
        private DialogueTextStatement defaultStatementAuthor;
        [SerializeField]
        private DialogueTextStatement defaultVariantAuthor;

        public DialogueTextStatement DefaultVariantAuthor { get { return defaultVariantAuthor; } }
        public DialogueTextStatement DefaultStatementAuthor { get { return defaultStatementAuthor; } }

        protected override void Initialize()
        {
            defaultStatementAuthor = CreateStateMachineObject<DialogueTextStatement>();
            defaultStatementAuthor.VariableName = "Default statement author";

            defaultVariantAuthor = CreateStateMachineObject<DialogueTextStatement>();
            defaultVariantAuthor.VariableName = "Default variant author";

            var allVariables = GetAllVariables();

            layersGroup = CreateStateMachineObject<LayersGroup>();
            layersGroup.GroupName = "Root";

            DialogueLayer mainLayer;

            mainLayer = layersGroup.CreateSubObject<DialogueLayer>();
            mainLayer.LayerName = "Actions layer";

            EventLayer eventLayer;

            eventLayer = layersGroup.CreateSubObject<EventLayer>();
            eventLayer.LayerName = "Event layer";

            variablesGroup = CreateStateMachineObject<DialogueSystemVariablesGroup>();
            variablesGroup.GroupName = "Root";

            System.GC.Collect();

            // Only dialogue assets under a Resources "Dialogues" folder are checked, so an asset
            // stored elsewhere does not block its ID from being picked again.
            var objectsOfSameType = Resources.LoadAll<DialogueStateMachine>("Dialogues");

            // Tries "Dialogue 0", "Dialogue 1" and so on, taking the first unused one; with
            // "Dialogue 0" and "Dialogue 2" taken it picks "Dialogue 1". The loop has no bound but
            // ends, since only finitely many assets exist.
            for(int i = 0; ; i++)
            {
                var dialogueIdToBeSet = "Dialogue " + i;

                if(Array.Find(objectsOfSameType, x => x.dialogueID == dialogueIdToBeSet) != null)
                {
                    continue;
                }
                else
                {
                    dialogueID = dialogueIdToBeSet;
                    break;
                }
            }
        }

        public override bool IsNotCollectable(StateMachineObject obj)
        {
            return base.IsNotCollectable(obj) || obj == defaultVariantAuthor || obj == defaultStatementAuthor;
        }

        public override bool IsInPlaceVariable(Variable variable)
        {
            return base.IsInPlaceVariable(variable) && variable != defaultStatementAuthor && variable != defaultVariantAuthor;
        }

        protected override void TrySetAsStateMachineVariable(Variable variable, StateMachine original, Variable created)
        {
            base.TrySetAsStateMachineVariable(variable, original, created);

            // original must be a DialogueStateMachine, or the cast gives null and the field access
            // throws; each original default author is matched by reference to the variable being
            // copied.
            if (variable == (original as DialogueStateMachine).defaultVariantAuthor)
            {
                defaultVariantAuthor = created as DialogueTextStatement;
            }
            else
            {
                if (variable == (original as DialogueStateMachine).defaultStatementAuthor)
                {
                    defaultStatementAuthor = created as DialogueTextStatement;
                }
            }
        }
    }
}
