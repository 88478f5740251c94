/*
 * Callback receiving a TurnBasedMatch plus a flag for whether to auto-launch it.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
