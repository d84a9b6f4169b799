/*
 * Builds the newsfeed list when enabled and tears it down when disabled. OnEnable spawns one
 * NewsfeedItemUI per item from NewsfeedMgr in its sorted order, links each one back here and
 * configures it. UpdatePositioning re-lays out the table whenever an item's size changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsfeedUI : MonoBehaviour 
{
	public UITable table;
	public GameObject itemPrefab;

	public UIScrollView scrollView;

	void OnEnable()
	{
		scrollView.SetDragAmount(0,0,false);

		List<NewsfeedItem> sortedItems = NewsfeedMgr.Instance.GetSortedNewsfeedItems();
		foreach( NewsfeedItem thisItem in sortedItems )
		{
			GameObject spawned = Instantiate(itemPrefab) as GameObject;
			spawned.transform.parent = table.transform;
			spawned.transform.localScale = Vector3.one;
			spawned.transform.localPosition = Vector3.zero;

			NewsfeedItemUI newsfeedItemUI = spawned.GetComponent<NewsfeedItemUI>();
			newsfeedItemUI.newsfeedUI = this;
			newsfeedItemUI.ConfigureFromNewsfeedItem( thisItem );
		}

		UpdatePositioning();
		scrollView.ResetPosition();
	}

	void OnDisable()
	{
		// Children are collected first because detaching each one changes the child indices.
		List<Transform> kids = new List<Transform>();
		for( int i = 0; i < table.transform.childCount; ++i )
		{
			kids.Add( table.transform.GetChild(i) );
		}

		foreach( Transform kid in kids )
		{
			kid.transform.parent = null;
			Destroy( kid.gameObject );
		}
	}

	public void UpdatePositioning()
	{
		table.Reposition();
		scrollView.UpdateScrollbars();

		scrollView.RestrictWithinBounds( false );
	}
}
