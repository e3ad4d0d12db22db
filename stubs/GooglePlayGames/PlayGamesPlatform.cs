// Stand-in for Google Play Games for Unity (GooglePlayGames.PlayGamesPlatform). There is no Google
// Play service: activating it changes nothing, and no user is signed in.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
        }
    }
}
