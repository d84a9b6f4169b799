/*
 * Spins the UIWidget on this object about z at SpinSpeed turns per second, so 1 gives 360 degrees
 * a second; without a widget nothing moves.
 */
using UnityEngine;

public class WidgetSpinner : MonoBehaviour
{
    public float SpinSpeed = 1f;

    private UIWidget _widget;

    private void Start()
    {
        _widget = gameObject.GetComponent<UIWidget>();
    }

    private void Update()
    {
        if (_widget == null)
        {
            return;
        }
        Vector3 localEulerAngles = _widget.transform.localEulerAngles;
        localEulerAngles.z += Time.deltaTime * SpinSpeed * 360f;
        _widget.transform.localEulerAngles = localEulerAngles;
    }
}
