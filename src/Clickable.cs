/*
 * Runs inspector-assigned callbacks on touch start and on confirmed touch end, playing the chosen
 * click sounds only when that list is non-empty; a cancelled touch does nothing.
 */
using System.Collections.Generic;

public class Clickable : Touchable
{
    public List<EventDelegate> onTouch;
	public List<EventDelegate> onTouchEnd;
    public bool clickOn = false;
	public bool clickOff = false;

    protected override void OnTouchStart() {
		if(onTouch.Count > 0){
			if(clickOn) HUDMgr.Instance.PlayClickOn();
			if(clickOff) HUDMgr.Instance.PlayClickOff();
		}
		EventDelegate.Execute(onTouch);
    }

    protected override void OnTouchCancel() {
    }

    protected override void OnTouchConfirm() {
		if(onTouchEnd.Count > 0){
			if(clickOn) HUDMgr.Instance.PlayClickOn();
			if(clickOff) HUDMgr.Instance.PlayClickOff();
		}
		EventDelegate.Execute(onTouchEnd);
    }
}
