// Stand-in for UnityEngine.SocialPlatforms and UnityEngine.Social: the interfaces the game's sign-in code names.
// Social.Active is set by the platform that activates itself (the GooglePlayGames stand-in).
namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
    }
}
