/*
 * Three enable choices numbered 0 to 2, with DoNothing as default.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay,
		IgnoreDisabledState
	}
}
