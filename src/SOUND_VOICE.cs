/// <summary>
/// Voice clips, where the only member is NONE, valued -1.
/// </summary>
public enum SOUND_VOICE
{
	NONE = -1
}
