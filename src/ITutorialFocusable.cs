using UnityEngine;

/// <summary>
/// Something a tutorial arrow can point at; TutorialFocusable forwards to it.
/// </summary>
public interface ITutorialFocusable
{
	Vector3 GetTutorialAnchorPosition();
}
