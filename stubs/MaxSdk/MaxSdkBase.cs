// Stands in for AppLovin MAX's MaxSdkBase: the SDK configuration handed to the initialised event
// (its consent dialog state) and the reward of a rewarded ad.
public class MaxSdkBase
{
    public enum ConsentDialogState
    {
        Unknown,
        Applies,
        DoesNotApply
    }

    public class SdkConfiguration
    {
        public ConsentDialogState ConsentDialogState;
    }

    public class Reward
    {
    }
}
