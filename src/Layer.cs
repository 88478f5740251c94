/// <summary>
/// Drawing layers with NONE as -1 and LAYER0 to LAYER4 as 0 to 4.
/// </summary>
public enum LAYER
{
	NONE = -1,
	LAYER0,
	LAYER1,
	LAYER2,
	LAYER3,
	LAYER4
}
