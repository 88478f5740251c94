/*
 * Gender values set explicitly, so Female is 0 and is the default.
 */
using UnityEngine;

public enum GoogleGenger
{
	Unknown = 2,
	Male = 1,
	Female = 0
}
