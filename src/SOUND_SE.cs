/// <summary>
/// Sound effects with NONE as -1 and SELECT to STORY as 0–5.
/// </summary>
public enum SOUND_SE
{
	NONE = -1,
	SELECT,
	WALK,
	PIECE_OK,
	PIECE_NG,
	TOTAL,
	STORY
}
