/// <summary>
/// Scene backgrounds with NONE as -1; SCENE1 shares value 0 with DEFAULT, so SCENE10 is 9.
/// </summary>
public enum BACKGROUND
{
	NONE = -1,
	DEFAULT,
	SCENE1 = 0,
	SCENE2,
	SCENE3,
	SCENE4,
	SCENE5,
	SCENE6,
	SCENE7,
	SCENE8,
	SCENE9,
	SCENE10
}
