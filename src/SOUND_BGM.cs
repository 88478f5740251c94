/// <summary>
/// Background music tracks with NONE as -1 and OPENING to ENDING 0–5.
/// </summary>
public enum SOUND_BGM
{
	NONE = -1,
	OPENING,
	STORY1,
	STORY2,
	BOSS,
	GAME,
	ENDING
}
