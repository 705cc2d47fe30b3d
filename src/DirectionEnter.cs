/// <summary>
/// Identifies a sector border: four outer sides, then four inner ones.
/// </summary>
public enum DirectionEnter
{
	Left,
	Right,
	Forward,
	Back,
	LeftSmall,
	RightSmall,
	ForwardSmall,
	BackSmall
}
