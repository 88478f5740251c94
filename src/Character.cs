/// <summary>
/// Characters numbered from -1; BOTH1–BOTH3 start at 100, and ALL is 200.
/// </summary>
public enum CHARACTER
{
	NONE = -1,
	DETECTIVE,
	ASSISTANT,
	OTHER,
	OTHER2,
	OTHER5,
	OTHER6,
	OTHER7,
	OTHER8,
	BOTH1 = 100,
	BOTH2,
	BOTH3,
	ALL = 200

}
