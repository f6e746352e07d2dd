// Stand-in for the DXAdTool ad service: prints each ad it would show. A video always plays to its end, and
// the video dialog is answered with its first button.
using System;
using UnityEngine;

public class DXAdTool : MonoBehaviour
{
	public static DXAdTool Instance { get; private set; }

	void Awake() => Instance = this;

	public void ShowInsertAD(float delay) => Debug.Log("[ad] interstitial");

	public void ShowVideo(Action onComplete, Action onFail)
	{
		Debug.Log("[ad] rewarded video played to its end");
		onComplete?.Invoke();
	}

	public void ShowVideoDia(string message, Action onYes, Action onNo, string yesLabel, string noLabel, string title)
	{
		Debug.Log($"[ad] dialog {title}: {message.Replace('\n', ' ')} [{yesLabel}] [{noLabel}] -> {yesLabel}");
		ShowVideo(onYes, onNo);
	}
}
