public class ParseDefinition
{
    public static int VERSION = 2017121500;

    /// <summary>
    /// Converts the parse type to string.
    /// </summary>
    /// <returns>The parse type to string.</returns>
    /// <param name="_type">Type.</param>
    public static string convertParseTypeToString(ParseAccountType _type)
    {
        switch (_type)
        {
            case ParseAccountType.FACEBOOK:
                return "facebook";
            case ParseAccountType.GAME_CENTER:
                return "gcenter";
            case ParseAccountType.GOOGLE_PLAY_GAMES:
                return "gpgames";
            case ParseAccountType.XIAO_MI:
                return "xiaomi";
            case ParseAccountType.ANONYMOUS:
            // Any value not listed above, including an integer cast to an undefined enum value,
            // also yields "anonymous", so this never returns null.
            default:
                return "anonymous";
        }
    }
}
