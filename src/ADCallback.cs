/// <summary>
/// Receives video show, complete, fail and close notifications, each with an int argument.
/// </summary>
public interface ADCallback
{
	void onVideoComplete(int i);
	void onVideoFailed(int i);
	void onVideoClose(int i);
	void onVideoShow(int i);
}
