/// <summary>
/// Facial expressions numbered from NONE at -1 through STANDUP at 6.
/// </summary>
public enum FACE
{
	NONE = -1,
	USUALLY,
	JOY,
	ANGER,
	SAD,
	PLEASANT,
	SURPRISE,
	STANDUP
}
