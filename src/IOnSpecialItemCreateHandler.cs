public interface IOnSpecialItemCreateHandler
{
    /// <summary>
    /// Handler contract told when a special item holder is created.
    /// </summary>
    void OnItemCreated(SpecialItemHolder holder);
}
