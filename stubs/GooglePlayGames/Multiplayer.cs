// Stand-in for Google Play Games' multiplayer types, named only by the project's unused delegates.
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch { }

    public class Invitation { }
}
