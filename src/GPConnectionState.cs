/*
 * Connection states, from unconfigured at 0 to connected at 3.
 */
using UnityEngine;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}
