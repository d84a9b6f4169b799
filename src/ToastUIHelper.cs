/*
 * Relays destroy and pop-in/pop-out sound calls to the ToastUI on this object or its parents.
 */
using UnityEngine;

public class ToastUIHelper : MonoBehaviour
{
    public void DestroyToast()
    {
        GetComponentInParent<ToastUI>().DestroyToast();
    }
    
    public void PlayPopIn()
    {
        GetComponentInParent<ToastUI>().PopInSFX();
    }
    
    public void PlayPopOut()
    {
        GetComponentInParent<ToastUI>().PopOutSFX();
    }
}
