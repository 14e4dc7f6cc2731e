public class MyBugly
{
	public string appId = "YOUR_BUGLY_APP_ID";

	/// <summary>
	/// Starts the crash reporter; logged errors and exceptions are reported from then on.
	/// </summary>
	public void Init()
	{
		BuglyAgent.InitWithAppId(appId);
		BuglyAgent.EnableExceptionHandler();
	}
}
