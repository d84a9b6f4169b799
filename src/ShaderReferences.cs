using UnityEngine;

/// <summary>
/// (DEPRECATED - NO LONGER USED)
/// 
/// Create new empty game object to store shaders, add this to it, 
/// add non mobile shaders here so that they are bundled in for 
/// runtime use.  You shouldn't ship with them on because we had
/// some errors.
/// 
/// I'm not entirely sure what happens on multi-platform builds around
/// whether or not both types of shaders are packaged accidentally.
/// </summary>
public class ShaderReferences : MonoBehaviour
{
	/// <summary>
	/// Shaders referenced here are kept in the build because this component references them.
	/// </summary>
	public Shader[] shaders;
}
