/// <summary>
/// Two modes telling whether a global event requires a listener.
/// </summary>
public enum GlobalEventMode
{
	DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}
