// Stand-in for the mobile native popups plugin (the phone's own dialogs): each popup prints itself and waits until
// the host answers the open one with MNP.Answer.
using System;
using UnityEngine;

public static class MNP {
	// The answer of the popup on the screen, if one is open.
	public static Action<MNDialogResult> open;

	public static void ShowPreloader(string title, string message) {
		Debug.Log("[Preloader] " + title + ": " + message);
	}

	public static void HidePreloader() {
		Debug.Log("[Preloader hidden]");
	}

	internal static void Show(string title, string message, string buttons, Action<MNDialogResult> answer) {
		Debug.Log("[Popup] " + title + ": " + message + " (" + buttons + ")");
		open = answer;
	}

	public static void Answer(MNDialogResult result) {
		Action<MNDialogResult> answer = open;
		open = null;
		if (answer != null) answer(result);
	}
}

public class MobileNativeMessage {
	public event Action OnComplete;

	public MobileNativeMessage(string title, string message, string ok) {
		MNP.Show(title, message, ok, result => { if (OnComplete != null) OnComplete(); });
	}
}

public class MobileNativeDialog {
	public event Action<MNDialogResult> OnComplete;

	public MobileNativeDialog(string title, string message, string yes = "Yes", string no = "No") {
		MNP.Show(title, message, yes + " / " + no, result => { if (OnComplete != null) OnComplete(result); });
	}
}
