/*
 * Leaderboard time spans with explicit values, listed in reverse: TODAY 0, ALL_TIME 2.
 */
using UnityEngine;

public enum GPBoardTimeSpan
{
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0
}
