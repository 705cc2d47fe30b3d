/*
 * Action that, on state entry, sets every direct child of a given GameObject active or inactive
 * from a boolean variable. It logs an error and stops when the parent or the variable is missing.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("Unity/Objects/State/Set child active state")]
public class SetChildsActiveState : Action, IOnEnterHandler
{
    [SerializeField]
    private BoolVariable isActive;
    [SerializeField]
    private GameObjectVariable parent;

    public void OnEnter(Transition transition)
    {
        if (parent == null || parent.GameObject == null)
        {
            Debug.LogError("No parent was set");
            return;
        }

        if (isActive == null)
        {
            Debug.LogError("No state variable provided");
            return;
        }

        var source = parent.GameObject;
        // Only direct children are changed, so deeper descendants keep their own active flags.
        for (int i = 0; i < source.transform.childCount; ++i)
        {
            var child = source.transform.GetChild(i);

            if (child)
            {
                child.gameObject.SetActive(isActive.BoolValue);
            }
        }
    }
}
