/*
 * Each frame, a valid back action on this object runs the same handlers as clicking its UIButton.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{
    private void Update()
    {
        if (Utl.DidPerformValidBackAction(gameObject))
        {
            EventDelegate.Execute(GetComponent<UIButton>().onClick);
        }
    }
}
