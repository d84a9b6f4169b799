/*
 * Two-slot ingredient panel: slot 0 drives the left texture and slot 1 the right one. Setting
 * either slot replays that slot's animation and rechecks the mix button, which shows only while
 * both slots hold a texture. Button handlers forward to the Kitchen given through SetKitchen, and
 * removal clears the image before telling the kitchen which slot to drop.
 */
using UnityEngine;

public class KitchenMixUI : MonoBehaviour {

	public UITexture left;
	public Animator leftAnimator;
	public string leftAnimationName;

	public UITexture right;
	public Animator rightAnimator;
	public string rightAnimationName;

	public GameObject mixButton;
	
	Kitchen kitchen;
	
	public void SetLeftImage (Texture2D left) {
		this.left.mainTexture = left;
		leftAnimator.Play(leftAnimationName);
		
		RefreshMixButtonState();
	}
	
	public void SetRightImage (Texture2D right) {
		this.right.mainTexture = right;
		rightAnimator.Play(rightAnimationName);
		
		RefreshMixButtonState();
	}
	
	public void SetImage (Texture2D tex, int slot) {
		// Slot numbers other than 0 and 1 are ignored.
		if (slot == 0) {
			SetLeftImage(tex);
		} else if (slot == 1) {
			SetRightImage(tex);
		}
	}
	
	public void SetKitchen (Kitchen kitchen) {
		this.kitchen = kitchen;
	}
	
	public void Mix () {
		if (kitchen) {
			kitchen.Mix();
		}
	}

	void RefreshMixButtonState()
	{
		if (left.mainTexture != null && right.mainTexture != null) {
			mixButton.SetActive(true);
		}
		else {
			mixButton.SetActive(false);
		}
	}
	
	public void RemoveLeftIngredient() {
		SetLeftImage(null);

		if (kitchen) {
			kitchen.RemoveIngredient(0);
		}
	}
	
	public void RemoveRightIngredient() {
		SetRightImage(null);

		if (kitchen) {
			kitchen.RemoveIngredient(1);
		}
	}
}
