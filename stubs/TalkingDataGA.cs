// Stand-in for the publisher's TalkingData analytics SDK: records nothing.
public class TalkingDataGA
{
    public static void DoCallAD(string arg)
    {
    }

    // The SDK's own quit flow; with no SDK there is none to show.
    public static void DoSDKCallQuit()
    {
    }
}
