public class MyBugly
{
	/// <summary>
	/// Starts the crash reporter; logged errors and exceptions are reported from then on.
	/// </summary>
	public string appId = "YOUR_BUGLY_APP_ID";

	public void Init()
	{
		BuglyAgent.InitWithAppId(appId);
		BuglyAgent.EnableExceptionHandler();
	}
}
