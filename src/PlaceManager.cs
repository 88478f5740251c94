/*
 * On start, walks MainPanel's children Pattern1–5, Scene0–9, Layer0–4 and pieces p000–p299,
 * resizes each active piece's CircleCollider2D and writes one Debug.Log report. An object at any
 * level is visited only if active, so inactive patterns, scenes or layers hide everything beneath
 * them. Each piece line holds its number, scale, layer, red, transparency, position and rotation,
 * separated by tabs or, when xmlLog is set, by commas inside an item element.
 */
using UnityEngine;


public class PlaceManager : MonoBehaviour 
{
	/// <summary>
	/// Root searched by name; it must have active-checkable children Pattern1 to Pattern5, each
	/// holding Scene0 to Scene9 with Layer0 to Layer4.
	/// </summary>
	public GameObject MainPanel;
	/// <summary>
	/// Selects the XML-like comma format instead of the tab-separated one.
	/// </summary>
	public bool xmlLog = false;

	// Use this for initialization
	void Start () 
	{
		string output = string.Empty;

		for (int j=1; j<=5; j++)
		{
			Transform sPattern = MainPanel.transform.FindChild ("Pattern" + j);
			if (sPattern.gameObject.activeSelf)
			{
				output += "■ Pattern" + j + "\n";
				for (int i=0; i<10; i++)
				{
					Transform sScene = sPattern.FindChild ("Scene" + i);
					if (sScene.gameObject.activeSelf)
					{
						output += "　 ▽ scene" + i + "\n";
						// Piece number is the outer loop and layer the inner, so lines within a
						// scene are ordered by number, then layer.
						for (int k=0; k<300; k++)
						{
							for (int u=0; u<=4; u++)
							{
								Transform sLayer = sScene.FindChild ("Layer" + u);
								if (sLayer.gameObject.activeSelf)
								{
									// The "000" format pads the number, so k = 7 looks up "p007".
									Transform sPiece = sLayer.FindChild ("p" + k.ToString("000"));
									// Only piece lookups allow a missing child; absent numbers are
									// skipped.
									if (sPiece != null && sPiece.gameObject != null && sPiece.gameObject.activeSelf)
									{
										CircleCollider2D circle2D = sPiece.GetComponent<CircleCollider2D>();
										
										// Radius stays 0.6 unless scale is below 0.5; then 0.3 /
										// scale keeps the scaled radius at 0.3, e.g. scale 0.25
										// gives 1.2.
										float radius = 0.6f;
										if (sPiece.localScale.x > 0f)
										{
											if ((sPiece.localScale.x * 0.6f) < 0.3f)
											{
												radius = 0.3f / sPiece.localScale.x;
											}
										}
										// Scale 1 gives 0.6 * 100 * 0.71 = 42.6; scale 0.25 gives
										// 1.2 * 100 * 0.71 = 85.2.
										circle2D.radius = radius * 100 * 0.71f;
										
										output += "　 　 ○";
										if (xmlLog)
										{
											// The id attribute and the first field both carry the
											// unpadded piece number.
											output += "<item id=\"" + k + "\">" + k + ",";
										}
										else
										{
											output += "p" + k.ToString("000") + "\t";
										}
										// Scale times ten, truncated, so 0.75 logs as 7.
										int wkInt = (int)(sPiece.localScale.x * 10);
										if (xmlLog)
										{
											output += wkInt.ToString() + ",";
										}
										else
										{
											output += wkInt.ToString() + "\t";
										}
										if (xmlLog)
										{
											output += u.ToString() + ",";
										}
										else
										{
											output += u.ToString() + "\t";
										}
										// Red channel as a truncated percentage; the piece needs a
										// UISprite.
										wkInt = (int)(sPiece.GetComponent<UISprite>().color.r * 100);
										if (xmlLog)
										{
											output += wkInt.ToString() + ",";
										}
										else
										{
											output += wkInt.ToString() + "\t";
										}
										// Logs transparency rather than opacity: alpha 1 gives 0
										// and alpha 0.5 gives 50.
										wkInt = 100 - (int)(sPiece.GetComponent<UISprite>().color.a * 100);
										if (xmlLog)
										{
											output += wkInt.ToString() + ",";
										}
										else
										{
											output += wkInt.ToString() + "\t";
										}
										if (xmlLog)
										{
											// Positions are local and always written with three
											// decimals.
											output += string.Format("{0:0.000}", sPiece.localPosition.x) + ",";
										}
										else
										{
											output += string.Format("{0:0.000}", sPiece.localPosition.x) + "\t";
										}
										if (xmlLog)
										{
											output += string.Format("{0:0.000}", sPiece.localPosition.y) + ",";
										}
										else
										{
											output += string.Format("{0:0.000}", sPiece.localPosition.y) + "\t";
										}
										// Euler angles are truncated to whole degrees, e.g. 89.9
										// logs as 89.
										wkInt = (int)(sPiece.rotation.eulerAngles.x);
										if (xmlLog)
										{
											output += wkInt.ToString() + ",";
										}
										else
										{
											output += wkInt.ToString() + "\t";
										}
										wkInt = (int)(sPiece.rotation.eulerAngles.y);
										if (xmlLog)
										{
											output += wkInt.ToString() + ",";
										}
										else
										{
											output += wkInt.ToString() + "\t";
										}
										wkInt = (int)(sPiece.rotation.eulerAngles.z);
										if (xmlLog)
										{
											output += wkInt.ToString() + "</item>";
										}
										else
										{
											output += wkInt.ToString();
										}
										output += "\n";
									}
								}
							}
						}
					}
				}
			}
		}

		// The whole report is emitted once, after all loops finish.
		Debug.Log(output);
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
