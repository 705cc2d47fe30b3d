/// <summary>
/// Three named positions: Middle, Bottom and Bottom02, numbered 0 to 2.
/// </summary>
public enum Position
{
	Middle,
	Bottom,
	Bottom02
}
