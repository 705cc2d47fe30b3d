// A location on the global map; its open state is saved under Key + location id, where the id is the
// entry point's <ScenePath><Tag>: the key GlobalMapEntryPoint reads.
public static class GlobalMapLocation
{
    public static readonly string Key = "";
}
