/// <summary>
/// Named constants for Unity layer indices 2 and 30, used in place of bare numbers.
/// </summary>
public static class LayerHelper
{
    public const int IGNORERAYCAST = 2;
    public const int PLAYERLAYER = 30;
}
