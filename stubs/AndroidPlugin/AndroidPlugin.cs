// Stand-in for the game's Android plugin (device ad banner and native dialogs): each call writes a line
// through UnityEngine.Engine.Write; a confirm dialog waits for the host's Answer(bool), as the user's tap on the device.
using UnityEngine;

public static class AndroidPlugin {
	static int pendingConfirm = -1;

	public static void CreateAdMobBanner(string id) {
		Engine.Write("banner: create " + id);
	}

	public static void ShowHideAdBanner(bool show) {
		Engine.Write(show ? "banner: show" : "banner: hide");
	}

	public static void ShowMessageDialog(int id) {
		Engine.Write("dialog: message " + id);
	}

	public static void ShowConfirmDialog(int id) {
		pendingConfirm = id;
		Engine.Write("dialog: confirm " + id);
	}

	// Host: the user's answer to the pending confirm dialog; yes sends OnDialogConfirm(id) to the scene, as the device does.
	public static void Answer(bool yes) {
		int id = pendingConfirm;
		pendingConfirm = -1;
		if (yes && id >= 0)
			Engine.SendMessageToAll("OnDialogConfirm", id.ToString());
	}
}
