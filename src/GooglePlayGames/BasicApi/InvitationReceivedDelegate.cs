/*
 * Callback receiving an Invitation plus a flag for whether to auto-accept it.
 */
namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
