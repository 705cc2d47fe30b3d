/// <summary>
/// Contract for items initialised from their owning SpecialItemHolder.
/// </summary>
public interface IInitializableSpecialItem
{
    void Init(SpecialItemHolder holder);
}
