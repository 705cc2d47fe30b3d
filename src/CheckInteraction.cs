/*
 * Condition that compares how many times InteractionSaver has recorded an interaction key against
 * a fixed count, using less, equal or greater.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("World/Check interaction")]
public class CheckInteraction : Condition
{
    [SerializeField]
    private string interactionKey;
    [SerializeField]
    private CompareType compareType;
    [SerializeField]
    private int count;

    public enum CompareType
    {
        Less,
        Equal,
        Greater
    }

    public override bool IsSatisfied
    {
        get
        {
            int interactionCount = InteractionSaver.GetInteractionsCount(interactionKey);

            // The comparisons are strict: with count 3, totals of 2, 3 and 4 satisfy Less, Equal
            // and Greater respectively.
            switch (compareType)
            {
                case CompareType.Equal:
                    return interactionCount == count;
                case CompareType.Greater:
                    return interactionCount > count;
                case CompareType.Less:
                    return interactionCount < count;
            }

            Debug.LogError("Unknown compare type");

            return false;
        }
    }
}
