/*
 * Builds NGUI objects directly, without a scene, through Program.Make and plain GameObjects, then
 * checks what each helper does to label text and position, to a scroll view, or to the events it
 * fires. Frames are stepped only where a helper works over time.
 */
using UnityEngine;
using Xunit;

// The NGUI list and label helpers, each through its own code on the NGUI stand-in.
public class NguiHelperTests : GameTest {
	/// <summary>
	/// The clip region is centred on the origin, so its edges lie at ±width/2; with 200 the left
	/// edge is at -100.
	/// </summary>
	static UIPanel ClippedPanel(float width) {
		return Program.Make<UIPanel>("Panel", p => {
			p.clipping = UIDrawCall.Clipping.SoftClip;
			p.baseClipRegion = new Vector4(0f, 0f, width, 100f);
		});
	}

	static UILabel Label(UIPanel panel, string text) {
		var go = new GameObject("Label");
		go.transform.parent = panel.transform;
		UILabel label = go.AddComponent<UILabel>();
		// ResizeFreely makes the label's localSize follow its text, so the tests can read its
		// width and edges.
		label.overflowMethod = UILabel.Overflow.ResizeFreely;
		label.text = text;
		return label;
	}

	[Fact]
	public void TextClipCutsAnOverlongLabelWithAnEllipsisAtTheLeftEdge() {
		UIPanel panel = ClippedPanel(200f);
		UILabel label = Label(panel, "A song title far too [ff0000]long[-] for the box it sits in");
		UITextClip clip = label.gameObject.AddComponent<UITextClip>();

		// Called directly, as a change to the label's data would call it.
		clip.OnLabelDataUpdated();

		Assert.EndsWith("...", label.text);
		Assert.True(label.localSize.x < 200f);
		// Left edge = x - width/2, which must equal the 200-wide panel's left edge at -100 to
		// three decimal places.
		Assert.Equal(-100f, label.transform.localPosition.x - label.localSize.x / 2f, 3);
	}

	[Fact]
	public void TextScrollSlidesAnOverlongLabelToItsRightEdgeThenPausesAndTurnsBack() {
		UIPanel panel = ClippedPanel(100f);
		UILabel label = Label(panel, "An overlong scrolling label");
		// Unity defers a component's start-up on an inactive object until it is activated, so the
		// scroll starts with the speed of 300 already set.
		label.gameObject.SetActive(false);
		UITextScroll scroll = label.gameObject.AddComponent<UITextScroll>();
		scroll.scrollSpeed = 300f;
		label.gameObject.SetActive(true);
		scroll.OnLabelDataUpdated();
		float start = label.transform.localPosition.x;

		UnityHost.Step(30);
		float rightEdge = label.transform.localPosition.x + label.localSize.x / 2f;
		Assert.True(label.transform.localPosition.x < start);
		// The panel is 100 wide, so its right edge is at 50; after 30 frames the label's right
		// edge has slid to just inside it.
		Assert.InRange(rightEdge, 40f, 50f);

		// After 40 more frames the label has paused and turned back, so its left edge sits just
		// inside the panel's left edge at -50.
		UnityHost.Step(40);
		float leftEdge = label.transform.localPosition.x - label.localSize.x / 2f;
		Assert.InRange(leftEdge, -50f, -40f);
	}

	[Fact]
	public void AlignItemToTopSpringsTheScrollViewUntilTheItemsTopMeetsThePanelsTop() {
		UIScrollView view = Program.Make<UIScrollView>("List", v => v.movement = UIScrollView.Movement.Vertical);
		UIPanel panel = view.gameObject.AddComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.baseClipRegion = new Vector4(0f, 0f, 300f, 400f);
		var item = new GameObject("Item");
		item.transform.parent = view.transform;
		item.transform.localPosition = new Vector3(0f, -120f, 0f);
		new GameObject("Row").transform.parent = item.transform;
		bool finished = false;
		UIAlignItemToTop align = item.AddComponent<UIAlignItemToTop>();
		align.elementHeight = 40f;
		align.onFinished = () => finished = true;

		UnityHost.Step(120);

		Vector3 top = panel.worldCorners[1];
		// worldCorners[1] is the panel's top-left corner; the item's top is its centre plus half
		// of the 40-high element, hence the +20.
		Assert.Equal(top.y, item.transform.position.y + 20f, 1);
		Assert.True(finished);
	}

	[Fact]
	public void BeatniksInputIsSelectedByATapAndSubmitsWhatWasTyped() {
		UILabel label = Program.Make<UILabel>("InputLabel");
		UIBeatniksInput input = Program.Make<UIBeatniksInput>("Input", i => i.label = label);
		string submitted = null;
		EventDelegate.Add(input.onSubmit, () => submitted = input.value);

		// A tap selects the input; Submit then raises onSubmit with the typed value and copies it
		// into the label.
		UnityHost.Tap(input.gameObject);
		UnityHost.Step(1);
		Assert.True(input.isSelected);
		input.value = "Ziggy";
		input.Submit();

		Assert.Equal("Ziggy", submitted);
		Assert.Equal("Ziggy", label.text);
	}

	[Fact]
	public void ToggleHooksSwitchTheToggleAndFireItsChange() {
		UIToggle toggle = Program.Make<UIToggle>("Toggle");
		toggle.gameObject.AddComponent<UIToggleHooks>();
		// One frame lets the hooks start before messages are sent to the toggle.
		UnityHost.Step(1);
		int changes = 0;
		EventDelegate.Add(toggle.onChange, () => changes++);

		toggle.SendMessage("ToggleOn");
		Assert.True(toggle.value);
		toggle.SendMessage("ToggleOff");
		Assert.False(toggle.value);
		// Each switch fires onChange once: on, then off, gives 2.
		Assert.Equal(2, changes);
	}
}
