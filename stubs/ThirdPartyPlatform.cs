// Stand-in for the publisher's platform SDK: the distribution channel id (none here).
public class ThirdPartyPlatform
{
    public static string ChannelId = string.Empty;
}
