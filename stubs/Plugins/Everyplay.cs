// Stand-in for the Everyplay SDK (game video recording and sharing): recording is not supported here.
// IsSupported and IsRecordingSupported answer false, nothing is ever recording, Initialize raises
// ReadyForRecording(false) at once, and no upload ever starts (UploadDidStart is never raised). The
// calls the game makes only when recording is supported do nothing.
using System.Collections.Generic;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public delegate void UploadDidStartDelegate(int videoId);

	public static event ReadyForRecordingDelegate ReadyForRecording;

	public static event UploadDidStartDelegate UploadDidStart;

	public static void Initialize()
	{
		ReadyForRecordingDelegate handler = ReadyForRecording;
		if (handler != null)
		{
			handler(false);
		}
	}

	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecordingSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void StartRecording()
	{
	}

	public static void StopRecording()
	{
	}

	public static void SetMetadata(Dictionary<string, object> data)
	{
	}

	public static void ShowSharingModal()
	{
	}

	public static void ShowWithPath(string path)
	{
	}
}
