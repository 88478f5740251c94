/// <summary>
/// Two save-data kinds: CLEAR is 0 and LOG is 1.
/// </summary>
public enum SAVE_DATA
{
	CLEAR,
	LOG
}
