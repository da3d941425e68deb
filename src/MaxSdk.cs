/// <summary>
/// A wrapper for AppLovin MAX SDK.
/// </summary>
public class MaxSdk : MaxSdkAndroid
{
    
}
