// A location on the global map; its open state is saved under Key + location id.
public static class GlobalMapLocation
{
    public static readonly string Key = "Global map location ";
}
