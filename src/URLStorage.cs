/// <summary>
/// Maps each link type to its stored address; any unlisted value falls back to Discord.
/// </summary>
public sealed class URLStorage
{
    public enum URL
    {
        Discord = 0,
        Steam = 1
    }
    public const string Discord = "https://chat.example/invite";
    public const string Steam = "https://store.example/app/game";

    public static string GetURL(URL type)
    {
        switch (type)
        {
            case URL.Discord:
                return Discord;
            case URL.Steam:
                return Steam;
            default:
                return Discord;
        }
    }
}
