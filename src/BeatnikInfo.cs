/*
 * Writes a beatnik's level and name into two text meshes. The name is left blank when its public
 * data flags it as profane, and the name colour can be set separately.
 */
using UnityEngine;

public class BeatnikInfo : MonoBehaviour {
    public TextMesh levelMesh;
    public TextMesh nameMesh;

    public void SetBeatnikInfo(Beatnik beatnik) {
        levelMesh.text = beatnik.GetPublicData().GetLevel().ToString();
        
        if (beatnik.GetPublicData().IsNameProfane()) {
            nameMesh.text = string.Empty;
        }
        else {
            nameMesh.text = beatnik.GetPublicData().GetName();
        }
    }

    public void SetNameColor(Color color)
    {
        nameMesh.color = color;
    }
}
