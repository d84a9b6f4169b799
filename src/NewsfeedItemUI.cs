/*
 * Shows one newsfeed entry as a collapsed summary and an expanded view, animating between them by
 * cross-fading and vertically scaling both. ConfigureFromNewsfeedItem must run first: it fills
 * both views, starts the title image download, and records the start positions and height ratio
 * the animation uses. Each animation step calls SetExpandAmount, which also asks the owning
 * NewsfeedUI to re-lay out the list. A shared transitioning flag makes Expand and Collapse ignore
 * calls while either coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class NewsfeedItemUI : MonoBehaviour 
{
	public UIWidget collapsedView;
	public UIWidget expandedView;

	public NewsfeedUI newsfeedUI;

	/// <summary>
	/// The coroutines add unscaled frame time divided by this value to expandAmount, so a full
	/// transition takes about 0.25 s whatever Time.timeScale is.
	/// </summary>
	private float transitionTime = 0.25f;

	public GameObject newBlinger;

	public UILabel collapsedDate;
	public UILabel collapsedTitle;
	public UILabel collapsedDescription;

	public UILabel expandedDate;
	public UILabel expandedTitle;
	public UILabel expandedDescription;

	public UITexture collapsedImage;
	public UITexture expandedImage;

	public UILabel urlLabel;
	public GameObject url;

	private NewsfeedItem item;

	private float expandAmount = 0;
	private float scaleShift = 0;

	private float collapseStartY = 0;

	private float expandStartY;

	private Texture2D collapsedTex;
	private Texture2D expandedTex;

	/// <summary>
	/// Limits the body image download to one attempt per row, even if that attempt fails.
	/// </summary>
	private bool hasAttemptedExpandedImageDownload = false;
	private bool transitioning = false;

	void Start ()
	{
	}

	void OnDestroy()
	{
		if( collapsedTex != null )
		{
			Destroy( collapsedTex );
		}
		if( expandedTex != null )
		{
			Destroy( expandedTex );
		}
	}

	public void ConfigureFromNewsfeedItem(NewsfeedItem item)
	{
		this.item = item;

		// The new marker is read before SetHasSeen marks the item as seen.
		newBlinger.SetActive( item.IsNew() );
		item.SetHasSeen();

		System.DateTime time = item.GetStartTime();
		string dateStr = time.ToString("d");
		collapsedDate.text = dateStr;
		expandedDate.text = dateStr;

		collapsedTitle.text = item.GetTitleString();
		expandedTitle.text = item.GetTitleString();

		collapsedDescription.text = item.GetBodyString();
		string before = collapsedDescription.text;
		// Loads this label's font and line settings into NGUIText so WrapText measures the body as
		// the label would; WrapText returns false when the text does not fit.
		collapsedDescription.UpdateNGUIText();
		string after;
		bool wrapped = NGUIText.WrapText( before, out after );
		if( !wrapped )
		{
			// The collapsed description can't fit all lines and lacks the ellipses. Add it here.
			string[] tokens = after.Split('\n');
			string lastLine = tokens[tokens.Length-1];
			// Cuts the last visible line at its final space and appends dots, so "read the full
			// story" becomes "read the full..."; with no space the last three characters are
			// dropped, so "abcdefg" becomes "abcd...".
			int lastSpaceIdx = lastLine.LastIndexOf(' ');
			if( lastSpaceIdx < 0 )
			{
				lastSpaceIdx = Mathf.Max( lastLine.Length - 3, 0 );
			}
			lastLine = lastLine.Substring(0, lastSpaceIdx) + "...";

			string finalStr = string.Empty;
			for( int i = 0; i < collapsedDescription.maxLineCount - 1; ++i )
			{
				finalStr += tokens[i];
				finalStr += '\n';
			}
			finalStr += lastLine;
			collapsedDescription.text = finalStr;
		}

		expandedDescription.text = item.GetBodyString();

		url.SetActive(item.HasURL());
		urlLabel.text = item.GetURLString();

		// Start waiting for the image to download.
		StartCoroutine( GetCollapsedImage() );

		expandedView.gameObject.SetActive(true);
		collapsedView.gameObject.SetActive(true);

		expandStartY = expandedView.transform.localPosition.y;
		collapseStartY = collapsedView.transform.localPosition.y;

		ComputeScaleShift();
		// While collapsed, the ratio is kept at five times its measured value, so heights of 100
		// and 300 give 15 and the hidden expanded view sits at 1/15 scale. Expand re-measures the
		// plain ratio before animating, and CollapseCoroutine multiplies by five again at the end.
		scaleShift *= 5;
		
		// Hide the expanded view.
		SetExpandAmount( 0 );
	}

	private IEnumerator GetCollapsedImage()
	{
		using (WWW www = new WWW( item.GetTitleImageURL() ))
		{
			yield return www;

			if( string.IsNullOrEmpty(www.error) )
			{
				// Got the texture.
				collapsedTex = www.texture;
				collapsedImage.mainTexture = collapsedTex;
			}
		}
	}

	private IEnumerator GetExpandedImage()
	{
		if( hasAttemptedExpandedImageDownload )
		{
			yield break;
		}
		hasAttemptedExpandedImageDownload = true;

		using (WWW www = new WWW( item.GetBodyImageURL() ))
		{
			yield return www;

			if( string.IsNullOrEmpty(www.error) )
			{
				// Got the texture.
				expandedTex = www.texture;
				expandedImage.mainTexture = expandedTex;
			}
		}
	}

	public void Expand()
	{
		if( transitioning )
		{
			return;
		}

		this.newBlinger.SetActive(false);

        expandedView.gameObject.SetActive(true);
		ComputeScaleShift();

		StartCoroutine( GetExpandedImage() );
		StartCoroutine( ExpandCoroutine() );

		// The top-align helper is removed when it reports finished, after 0.5 s, or on Collapse,
		// whichever comes first; RemoveCentering ignores a missing component.
		UIAlignItemToTop alignScript = gameObject.AddComponent<UIAlignItemToTop>();
		alignScript.onFinished += RemoveCentering;
		StartCoroutine( RemoveCenteringCoroutine() );
	}

	private IEnumerator RemoveCenteringCoroutine()
	{
		yield return new WaitForSeconds(0.5f);

		RemoveCentering();
	}

	public void RemoveCentering()
	{
		UIAlignItemToTop alignScript = gameObject.GetComponent<UIAlignItemToTop>();
		if( alignScript )
		{
			Destroy( alignScript );
		}
	}

	public void Collapse()
	{
		if( transitioning )
		{
			return;
		}

		StartCoroutine( CollapseCoroutine() );

		RemoveCentering();
	}

	public void ComputeScaleShift()
	{
		Bounds collapsedBounds = NGUIMath.CalculateRelativeWidgetBounds( collapsedView.transform, false );
		float collapsedHeight = collapsedBounds.size.y;

		Bounds expandedBounds = NGUIMath.CalculateRelativeWidgetBounds( expandedView.transform, false );
		float expandedHeight = expandedBounds.size.y;

		scaleShift = expandedHeight / collapsedHeight;
	}

	private IEnumerator ExpandCoroutine()
	{
		transitioning = true;

		while( expandAmount < 1 )
		{
			SetExpandAmount( expandAmount );

			yield return new WaitForEndOfFrame();
			// The amount is advanced after the yield and may pass 1 before the loop ends, so the
			// final call snaps it to exactly 1.
			expandAmount += Time.unscaledDeltaTime / transitionTime;
		}

		SetExpandAmount( 1 );

		transitioning = false;
	}

	private IEnumerator CollapseCoroutine()
	{
		transitioning = true;

		while( expandAmount > 0 )
		{
			SetExpandAmount( expandAmount );

			yield return new WaitForEndOfFrame();
			expandAmount -= Time.unscaledDeltaTime / transitionTime;
		}

		scaleShift *= 5;
		SetExpandAmount( 0 );

		transitioning = false;
	}

	private void SetExpandAmount( float e )
	{
		expandAmount = e;

		collapsedView.alpha = 1 - expandAmount;
		expandedView.alpha = expandAmount;

		// With a ratio of 3 at e = 0.5, the collapsed view scales to 2 and the expanded view to
		// Lerp(1/3, 1, 0.5) ≈ 0.67, and both alphas are 0.5; Y positions scale with their views.
		float collapsedScale = Mathf.Lerp( 1, scaleShift, e );
		collapsedView.transform.localScale = new Vector3(1,collapsedScale,1);

		Vector3 collapsedPos = collapsedView.transform.localPosition;
		collapsedPos.y = collapseStartY * collapsedScale;
		collapsedView.transform.localPosition = collapsedPos;

		float expandedScale = Mathf.Lerp( 1 / scaleShift, 1, e );
		expandedView.transform.localScale = new Vector3(1,expandedScale,1);

		Vector3 expandedPos = expandedView.transform.localPosition;
		expandedPos.y = expandStartY * expandedScale;
		expandedView.transform.localPosition = expandedPos;

		newsfeedUI.UpdatePositioning();
	}

	public void ButtonClicked()
	{
		item.URLClicked();
	}
}
