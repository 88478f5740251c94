/// <summary>
/// Difficulty modes with NONE as -1, EASY 0, NORMAL 1, HARD 2.
/// </summary>
public enum PLAY_MODE
{
	NONE = -1,
	EASY,
	NORMAL,
	HARD
}
