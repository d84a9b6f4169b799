/*
 * Keeps a list of scene objects inactive until game data can be reached, then activates them. If a
 * config text asset is bundled in Resources, activation happens at once in Awake. Otherwise a
 * coroutine requests the Google Play expansion file every frame until its main OBB path exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ApplicationLoader : MonoBehaviour {

    public List<GameObject> activateOnLoad;

    void Awake() {
        TextAsset ta = Resources.Load("Data/config", typeof(TextAsset)) as TextAsset;
        if (ta == null) {
            StartCoroutine(TryLoad());
        }
        else {
            LoadComplete();
        }
    }

    IEnumerator TryLoad() {
        while (true) {
            // verify OBB file exists
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (mainPath == null) {
                GooglePlayDownloader.FetchOBB();
                yield return new WaitForEndOfFrame();
            }
            else {
                LoadComplete();
                yield break;
            }
        }
    }

    void LoadComplete() {
        foreach (GameObject go in activateOnLoad) {
            go.SetActive(true);
        }
    }
}
