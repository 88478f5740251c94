/// <summary>
/// Score ranks numbered 1 to 5, A best, with no zero member.
/// </summary>
public enum SCORE_RANK
{
	RANK_A = 1,
	RANK_B,
	RANK_C,
	RANK_D,
	RANK_E

}
