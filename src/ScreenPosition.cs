/// <summary>
/// Nine anchors of a 3×3 grid, row by row, UpperLeft 0 to LowerRight 8.
/// </summary>
public enum ScreenPosition
{
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight
}
