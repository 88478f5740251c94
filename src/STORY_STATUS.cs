/// <summary>
/// Story progress states with NONE as -1, TITLE 0 through OPTION 7.
/// </summary>
public enum STORY_STATUS
{
	NONE = -1,
	TITLE,
	OPENING,
	START,
	PLAY,
	CLEAR,
	ENDING,
	TOTAL,
	OPTION
}
