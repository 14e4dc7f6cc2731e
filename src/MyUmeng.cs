/*
 * Wraps Umeng Analytics. Init starts it with the stored key and the given channel and applies the
 * log settings, and Event then reports events named by enum values.
 */
using System.Collections.Generic;
using Umeng;
public class MyUmeng
{
	public string appKey = "YOUR_UMENG_APP_KEY";

	public string channelId = "jxhy";

	public bool log = true;

	public bool logEncrypt = true;

	public Dictionary<string, string> attributes = new Dictionary<string, string>();

	public void Init(string channelId = "jxhy")
	{
		this.channelId = channelId;
		Analytics.StartWithAppKeyAndChannelId(appKey, channelId);
		Analytics.SetLogEnabled(log);
		Analytics.SetLogEncryptEnabled(logEncrypt);
	}

	public void Event(MyUMEvent eventType, MyUMKey keyType, string value)
	{
		// The shared dictionary is cleared first, so each event carries exactly one key-value
		// pair, with the key taken from the enum's ToString.
		attributes.Clear();
		attributes.Add(keyType.ToString(), value);
		Analytics.Event(eventType.ToString(), attributes);
	}
}
