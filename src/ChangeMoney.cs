/*
 * Quest action that adds a configured positive amount to Player.Instance.Money or subtracts it,
 * depending on the chosen action type.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("Quest system/Inventory/Change money")]
public class ChangeMoney : Action, IOnEnterHandler
{
    [SerializeField]
    private MoneyActionType action = MoneyActionType.AddMoney;
    [SerializeField]
    private FloatVariable moneyAmount;

    public enum MoneyActionType
    {
        AddMoney,
        RemoveMoney
    }

    public void OnEnter(Transition transition)
    {
        if(moneyAmount == null)
        {
            Debug.LogError("Money variable should be set");
            return;
        }

        // Zero and negative amounts are rejected, so the direction comes only from the action
        // type. An amount of 0 logs an error and changes nothing.
        if(moneyAmount.FloatValue <= 0f)
        {
            Debug.LogError("Money amount should be bigger than 0");
            return;
        }

        if (action == MoneyActionType.AddMoney)
        {
            Player.Instance.Money += moneyAmount.FloatValue;
            return;
        }
        else
        {
            // Nothing here checks that the player has enough money; the result is whatever the
            // Money setter makes of it.
            Player.Instance.Money -= moneyAmount.FloatValue;
        }
    }

}
