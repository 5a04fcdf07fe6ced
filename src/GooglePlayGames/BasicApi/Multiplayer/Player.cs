/*
 * A player profile that can only be built inside its own assembly and passes name, id and avatar
 * URL to the base profile.
 */
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Player : PlayGamesUserProfile
	{
		internal Player(string displayName, string playerId, string avatarUrl) : base(displayName, playerId, avatarUrl)
		{
		}
	}
}
