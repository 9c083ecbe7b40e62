// Stand-in for the Everyplay SDK (Everyplay): gameplay recording is not supported here; calls are logged.
using UnityEngine;

public static class Everyplay
{
	public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);
	public delegate void RecordingStartedDelegate();
	public delegate void RecordingStoppedDelegate();

	// Never raised: nothing is recorded.
	public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;
	public static event RecordingStartedDelegate RecordingStarted;
	public static event RecordingStoppedDelegate RecordingStopped;

	/// <summary>
	/// Always false in this stub, whereas Everyplay reports true on supported devices; the
	/// recording calls are only logged.
	/// </summary>
	public static bool IsSupported()
	{
		return false;
	}

	public static bool IsRecording()
	{
		return false;
	}

	public static void StartRecording()
	{
		Debug.Log("Everyplay: StartRecording ignored, recording is not supported");
	}

	public static void StopRecording()
	{
		Debug.Log("Everyplay: StopRecording ignored, recording is not supported");
	}

	public static void ShowSharingModal()
	{
		Debug.Log("Everyplay: ShowSharingModal ignored, nothing was recorded");
	}

	public static void Show()
	{
		Debug.Log("Everyplay: Show ignored, Everyplay is not supported");
	}
}
