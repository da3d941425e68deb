/// <summary>
/// Holds a callback that takes one object and returns a bool, together with the parameter to pass
/// to it.
/// </summary>
public class NoticeBoxInfo
{
	public delegate bool OnExitEvent(object parameter);

	public object parameter;

	public NoticeBoxInfo.OnExitEvent exitEvent;

	public NoticeBoxInfo(NoticeBoxInfo.OnExitEvent eEvent, object parameter_)
	{
		parameter = parameter_;
		exitEvent = eEvent;
	}
}
