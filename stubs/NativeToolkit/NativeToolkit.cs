// Stand-in for Native Toolkit (NativeToolkit): no camera, gallery or store here; image pick and camera report cancelled, rating is logged.
using System;
using UnityEngine;

public static class NativeToolkit
{
	public static event Action<Texture2D, string> OnImagePicked;
	public static event Action<Texture2D, string> OnCameraShotComplete;
	public static event Action<string> OnRateComplete;

	/// <summary>Reports a cancelled shot: the event gets no texture and an empty path.</summary>
	public static void TakeCameraShot()
	{
		Debug.Log("NativeToolkit: TakeCameraShot cancelled, no camera");
		if (OnCameraShotComplete != null)
			OnCameraShotComplete(null, string.Empty);
	}

	/// <summary>Reports a cancelled pick: the event gets no texture and an empty path.</summary>
	public static void PickImage()
	{
		Debug.Log("NativeToolkit: PickImage cancelled, no gallery");
		if (OnImagePicked != null)
			OnImagePicked(null, string.Empty);
	}

	/// <summary>Logs the request. No answer comes, as when the dialog is dismissed (the game listens on OnRateComplete).</summary>
	public static void RateApp(string title, string message, string positiveBtnText, string neutralBtnText, string negativeBtnText, string appleId, Action<string> callback)
	{
		Debug.Log("NativeToolkit: RateApp \"" + title + "\" \"" + message + "\" [" + positiveBtnText + "|" + neutralBtnText + "|" + negativeBtnText + "] appleId=" + appleId);
	}
}
