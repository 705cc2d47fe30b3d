/// <summary>
/// Option values 1, 2 and 4, distinct bits so they can combine.
/// </summary>
public enum TargetEventOptions
{
    DontRequireReceiver = 1,
    RequireReceiver = 2,
    IncludeInactive = 4
}
