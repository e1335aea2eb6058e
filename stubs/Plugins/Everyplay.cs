// Stand-in for the Everyplay SDK (game video recording and sharing), as on a phone that can record.
// IsSupported and IsRecordingSupported answer true, Initialize raises ReadyForRecording(true) at once,
// and a recording runs from StartRecording to StopRecording. The sharing window (ShowSharingModal)
// shares the last recording: its upload starts with a new video id (logged, "[Everyplay] upload N"),
// and UploadDidStart is raised on the next frame. ShowWithPath logs the video it plays
// ("[Everyplay] play PATH").
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void ReadyForRecordingDelegate(bool enabled);

	public delegate void UploadDidStartDelegate(int videoId);

	public static event ReadyForRecordingDelegate ReadyForRecording;

	public static event UploadDidStartDelegate UploadDidStart;

	static bool s_recording;
	static bool s_recorded;

	public static void Initialize()
	{
		ReadyForRecordingDelegate handler = ReadyForRecording;
		if (handler != null)
		{
			handler(true);
		}
	}

	public static bool IsSupported()
	{
		return true;
	}

	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return s_recording;
	}

	public static void StartRecording()
	{
		s_recording = true;
		s_recorded = true;
	}

	public static void StopRecording()
	{
		s_recording = false;
	}

	public static void SetMetadata(Dictionary<string, object> data)
	{
	}

	public static void ShowSharingModal()
	{
		if (!s_recorded)
		{
			Engine.Log("[Everyplay] nothing recorded to share");
			return;
		}
		int videoId = System.Random.Shared.Next(1, int.MaxValue);
		Engine.Log("[Everyplay] upload " + videoId);
		Engine.Post(() => UploadDidStart?.Invoke(videoId));
	}

	public static void ShowWithPath(string path)
	{
		Engine.Log("[Everyplay] play " + path);
	}
}
