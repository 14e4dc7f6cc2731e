/*
 * Passes each streamed chunk, and the end of a UnityWebRequest download, to delegates the caller
 * assigns.
 */
using System;
using System.Resources;
using UnityEngine;
using UnityEngine.Networking;

public class CustomDownloadHandlerScript : DownloadHandlerScript
{
	public Func<byte[], int, bool> onReceiveData;
	public Action onCompleteContent;
	protected override bool ReceiveData(byte[] buffer, int dataLength)
	{
		// With no delegate every chunk is accepted; a false result aborts the download.
		return this.onReceiveData == null || this.onReceiveData(buffer, dataLength);
	}
	protected override void CompleteContent()
	{
		UnityEngine.Debug.Log("CustomDownloadHandlerScript CompleteContent");
		if (this.onCompleteContent != null)
		{
			this.onCompleteContent();
		}
	}
}
