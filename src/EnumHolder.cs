/// <summary>
/// Empty plain class with no members, holding no data or behaviour.
/// </summary>
public class EnumHolder
{
}
