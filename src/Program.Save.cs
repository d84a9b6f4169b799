using UnityEngine;

// Saves, popups and toasts: the stats screen (a scene of its own, as no other scene names Stats) and the toast's
// animation helper. PopupMgr and its popup prefabs are made under the HUD with the pet's (Program.Pet.cs).
public static partial class Program {
	static partial void AddSaveScenes() {
		// The screen's UI prefab: active under an inactive holder, as a prefab asset is.
		sceneBuilders["stats"] = root => {
			root.AddComponent<Stats>().uiPrefab = Blank("StatsUI", Blank("Prefabs", root.transform, false).transform);
		};
	}

	static partial void SetUpSaveHud(HUDMgr hud) {
		// The toast's animation calls ToastUIHelper at its keyframes: the toast ends at the end of its clip.
		Placeholder<ToastUIHelper>("Animation", hud.toastPrefab.transform, helper => {
			Animator clip = helper.gameObject.AddComponent<Animator>();
			UnityHost.SetDefaultState(clip, "toast");
			UnityHost.AddStateEvent(clip, "toast", 1f, "DestroyToast");
		});
	}
}
