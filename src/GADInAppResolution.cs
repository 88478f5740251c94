/*
 * Four in-app resolution outcomes, success being 0 and cancellation 3.
 */
using UnityEngine;

public enum GADInAppResolution
{
	RESOLUTION_SUCCESS,
	RESOLUTION_FAILURE,
	RESOLUTION_INVALID_PRODUCT,
	RESOLUTION_CANCELLED
}
