/// <summary>
/// The cheat panel's speech bubble test: which content index the bubbles under test show; -1 is
/// the usual random pick.
/// </summary>
public class TestSpeechBubble
{
    private static TestSpeechBubble _curr;

    public static TestSpeechBubble Curr
    {
        get
        {
            if (_curr == null)
            {
                _curr = new TestSpeechBubble();
            }
            return _curr;
        }
    }

    public int testIndex = -1;

    public void SetTestIndex(int index)
    {
        testIndex = index < 0 ? -1 : index;
    }
}
