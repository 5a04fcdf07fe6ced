// Stand-in for the Play Games plug-in: the two types that the first-commit files under
// src/GooglePlayGames build on, with what they call.
namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        protected PlayGamesUserProfile(string displayName, string playerId, string avatarUrl) { }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Positive values are successes, the rest failures.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        Failure = -1
    }
}
