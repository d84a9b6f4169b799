/*
 * On press, scales a target by a factor over a short tween, and on release divides the scale back,
 * using its own GameObject when no target is set.
 */
using UnityEngine;

public class ButtonBounce : MonoBehaviour
{
	public GameObject objectToScale;
	public float bounceTime = 0.1f;
	public float relativeScale = 1.0f;
	void Start(){
		if( objectToScale == null ){
			objectToScale = this.gameObject;
		}
	}

    public void ScaleButtonIn(){
        TweenScale.Begin (objectToScale, bounceTime, objectToScale.transform.localScale * relativeScale);
    }

    public void ScaleButtonOut(){
        TweenScale.Begin (objectToScale, bounceTime, objectToScale.transform.localScale / relativeScale);
    }
}
