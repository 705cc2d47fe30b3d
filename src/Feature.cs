/// <summary>
/// Base for features carrying a mutable integer strength, Power.
/// </summary>
public abstract class Feature
{
    protected Feature() { }

    public int Power { get; set; }
}
