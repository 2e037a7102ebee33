// Stand-in for the publisher's streaming data: its banned-word list is not shipped, so the list is empty and no name is refused.
public class StreamingData
{
    private static StreamingData instance_;

    private string[] banWords_ = new string[0];

    public static StreamingData GetInstance()
    {
        if (instance_ == null) {
            instance_ = new StreamingData();
        }
        return instance_;
    }

    public bool CheckIfHaveBanWord(string text)
    {
        foreach (string word in banWords_) {
            if (text.Contains(word)) {
                return true;
            }
        }
        return false;
    }
}
