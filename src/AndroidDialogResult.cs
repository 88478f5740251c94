/*
 * Names six dialog outcomes, numbered from YES as 0 to CLOSED as 5.
 */
using UnityEngine;

public enum AndroidDialogResult
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}
