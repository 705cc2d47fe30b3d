using UnityEngine;

/// <summary>
/// Used for overriding size of response in dialogue system.
/// </summary>
public class DialogueStatementSizeProvider : MonoBehaviour
{
    #region Public and private fields.

    [SerializeField]
    private float height = 30.0f;

    #endregion

    #region Properties.

    /// <summary>
    /// Height of response.
    /// </summary>
    public float Height
    {
        get
        {
            return height;
        }

        set
        {
            height = value;
        }
    }

    #endregion
}
