/*
 * Renders the attached camera once into a 64x64 render texture, reads the pixels back into a
 * texture and writes them as out.png under Application.dataPath; the inspector button runs
 * DoGenerate.
 */
using System.IO;
using UnityEngine;

public class GenerateIcons : MonoBehaviour
{
    private RenderTexture renderTarget;

    private Texture2D outTex;

    [ScriptButton("Generate Icons", "DoGenerate")]
    public int generate;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void DoGenerate(string propPath)
    {
        renderTarget = new RenderTexture(64, 64, 0);
        outTex = new Texture2D(64, 64);
        camera.targetTexture = renderTarget;
        camera.Render();
        RenderTexture.active = renderTarget;
        outTex.ReadPixels(new Rect(0f, 0f, renderTarget.width, renderTarget.height), 0, 0);
        outTex.Apply();
        System.IO.File.WriteAllBytes(Application.dataPath + "/out.png", outTex.EncodeToPNG());
    }
}
