/*
 * Scrolls a TextMesh back and forth inside a window bounded by the left and right transforms, but
 * only when the text is wider than that window. Start passes the window edges to the material as
 * cutoffs and measures the window width. TextChanged remeasures the rendered text and restarts the
 * bouncing coroutine. The text is moved by setting a horizontal shift on the material, not by
 * moving the transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class TextMarquee: MonoBehaviour {

    TextMesh text;

	public Transform left;
	public Transform right;

    float lrPosition;

    public float speed = 100;
    float endPause = 2;

    float windowWidth;
    float textSize = 1;

    float horizOffset = 0;

    public float pad = 0.25f;

    public TextMarquee()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Set up material.
        text = gameObject.GetOrAddComponent<TextMesh>();

        renderer.material.SetFloat("_LeftCutoff", left.transform.position.x);
        renderer.material.SetFloat("_RightCutoff", right.transform.position.x);

        windowWidth = right.transform.position.x - left.transform.position.x;

        TextChanged();
    }

    public void SetText(string t)
    {
        // Runs Start on demand so SetText works even before Unity has started the component.
        if (text == null)
            Start();

        text.text = t;
        TextChanged();
    }

    public void TextChanged()
    {

        // Any running bounce is stopped first, so text that now fits stays at the start position.
        StopAllCoroutines();

        textSize = renderer.bounds.size.x;

        horizOffset = left.transform.position.x - renderer.bounds.min.x;

        SetLRPosition(0);

        if (textSize > windowWidth)
        {
            StartCoroutine(BounceText());
        }
    }

    void SetLRPosition(float lr)
    {
        lrPosition = lr;
        renderer.material.SetFloat("_HorizontalShift", -lrPosition);
    }



    IEnumerator BounceText()
    {

        float scale = transform.localScale.x;

        // Bounds are in world units and the shift is divided by scale. For example, text 10 wide,
        // a window of 6, offset 0, pad 0.25 and scale 1 give a shift range from -0.25 to 4.25.
        float minPos = (-horizOffset - pad) / scale;
        float maxPos = (textSize - windowWidth - horizOffset + pad) / scale;

        while (true)
        {
            yield return new WaitForSeconds(endPause);

            while (lrPosition < maxPos)
            {
                yield return new WaitForEndOfFrame();
                SetLRPosition(lrPosition + speed * Time.deltaTime);
            }

            // Clamps the overshoot from the last frame step so each pause starts exactly at the
            // end.
            SetLRPosition(maxPos);

            yield return new WaitForSeconds(endPause);

            while (lrPosition > minPos)
            {
                yield return new WaitForEndOfFrame();
                SetLRPosition(lrPosition - speed * Time.deltaTime);
            }

            SetLRPosition(minPos);

        }
    }
}
