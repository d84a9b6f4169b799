// Stand-in for NGUI's UI2DSprite: a sprite widget that keeps its shader, fill and colour; no drawing.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Shader mShader;

	public Shader shader
	{
		get { return mShader; }
		set { mShader = value; }
	}
}
