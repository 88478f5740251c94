/*
 * Purchase states: purchased 0, canceled 1, refunded 2.
 */
using UnityEngine;

public enum GooglePurchaseState
{
	PURCHASED,
    CANCELED,
    REFUNDED
}
