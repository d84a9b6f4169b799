/*
 * Stops a switch into blockedScene while the local music player has fewer songs than minimumSongs,
 * and shows a dialog instead. Start loads the minimum from the scenes data and subscribes to
 * SceneMgr's about-to-switch event, which the handler can cancel.
 */
using UnityEngine;

public class SongCountSceneBlocker : MonoBehaviour
{
	private const string descToken = "need_more_music_for_scene_desc_";

	private const string titleToken = "need_more_for_scene_title_";

	public int minimumSongs;

	public string blockedScene;

	private void Start()
	{
		var file = DataMgr.Instance.GetFileArray("scenes").GetArrayWithTag("scenes").GetArrayWithTag(blockedScene);
		// The inspector value is the fallback when the scene entry has no minimum_songs.
		minimumSongs = file.GetTaggedInt("minimum_songs", minimumSongs);
		SceneMgr.Instance.OnSceneAboutToSwitch += Instance_OnSceneAboutToSwitch;
	}

	private void OnDestroy()
	{
		// The Unity object check skips unsubscribing when SceneMgr has already been destroyed.
		if ((bool)SceneMgr.Instance)
		{
			SceneMgr.Instance.OnSceneAboutToSwitch -= Instance_OnSceneAboutToSwitch;
		}
	}

	private void Instance_OnSceneAboutToSwitch(object sender, SceneMgr.SceneAboutToSwitchArgs args)
	{
		if (args.GetScene() == blockedScene && LocalMusicPlayer.Instance.songList.Length < minimumSongs)
		{
			int num = LocalMusicPlayer.Instance.songList.Length;
			GenericDialogUI component = HUDMgr.Instance.CreateGenericDialog(HUDMgr.Instance.GetNegativeDialogPrefab(false)).GetComponent<GenericDialogUI>();
			string description = TextDataMgr.Instance.GetString("need_more_music_for_scene_desc_" + blockedScene);
			// %0 becomes the current count and %1 the minimum: with 3 songs and a minimum of 5,
			// they read 3 and 5.
			component.SetDescriptionString(description.Replace("%0", num.ToString()).Replace("%1", minimumSongs.ToString()));
			component.SetTitleToken("need_more_for_scene_title_" + blockedScene);
			// Cancelling the args keeps the current scene.
			args.Cancel();
		}
	}
}
