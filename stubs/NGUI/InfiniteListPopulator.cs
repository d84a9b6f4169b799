// Stand-in for the NGUI "infinite list" add-on's InfiniteListPopulator: shows a long data list through a few recycled rows (cellHeight apart) that follow the scroll view.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfiniteListPopulator : MonoBehaviour
{
	public GameObject itemPrefab;
	public UITable table;
	public UIScrollView scrollView;
	public float cellHeight = 100f;
	public int poolSize = 10;

	[NonSerialized] ArrayList mData = new ArrayList();
	[NonSerialized] List<InfiniteItemBehavior> mRows = new List<InfiniteItemBehavior>();
	[NonSerialized] int mStartIndex = 0;
	[NonSerialized] int mLoaded = 0;
	[NonSerialized] bool mScrollable = true;

	internal bool scrollable { get { return mScrollable; } }

	Transform Content { get { return table != null ? table.transform : transform; } }

	public int GetDataListCount() { return mData.Count; }
	public int GetMinLoadedItem() { return mStartIndex; }
	// One past the last loaded row: the rows after the window are GetDataListCount() - GetMaxLoadedItem().
	public int GetMaxLoadedItem() { return mStartIndex + mLoaded; }

	// The first data index to show at the next InitTableView.
	public void SetStartIndex(int index) { mStartIndex = Mathf.Max(0, index); }

	public void InitTableView(ArrayList data)
	{
		mData = data ?? new ArrayList();
		Bind();
		if (scrollView != null) scrollView.ResetPosition();
	}

	// Fills the rows again from the data (which may have changed in place).
	public void RefreshTableView()
	{
		Bind();
		if (scrollView != null) scrollView.UpdateScrollbars();
	}

	public void SetScrollable(bool scrollable)
	{
		mScrollable = scrollable;
		if (scrollView != null) scrollView.enabled = scrollable;
		foreach (InfiniteItemBehavior row in mRows)
		{
			if (row == null) continue;
			foreach (UIDragScrollView drag in row.GetComponentsInChildren<UIDragScrollView>(true)) drag.enabled = scrollable;
		}
	}

	void Bind()
	{
		mRows.RemoveAll(r => r == null);
		mStartIndex = Mathf.Clamp(mStartIndex, 0, Mathf.Max(0, mData.Count - poolSize));
		int wanted = Mathf.Max(0, Mathf.Min(poolSize, mData.Count - mStartIndex));
		while (mRows.Count < wanted && itemPrefab != null)
		{
			GameObject go = (GameObject)Instantiate(itemPrefab);
			go.transform.parent = Content;
			go.transform.localScale = Vector3.one;
			InfiniteItemBehavior row = go.GetComponent<InfiniteItemBehavior>();
			if (row == null) { Destroy(go); break; }
			row.listPopulator = this;
			if (row.panel == null && scrollView != null) row.panel = scrollView.panel;
			mRows.Add(row);
		}
		mLoaded = Mathf.Min(wanted, mRows.Count);
		for (int i = 0; i < mRows.Count; ++i)
		{
			InfiniteItemBehavior row = mRows[i];
			bool used = i < mLoaded;
			row.gameObject.SetActive(used);
			if (!used) { row.itemDataIndex = -1; continue; }
			int index = mStartIndex + i;
			row.itemDataIndex = index;
			row.transform.localPosition = new Vector3(0f, -index * cellHeight, 0f);
			row.UpdateWithData(mData[index]);
		}
		SetScrollable(mScrollable);
	}

	// Moves the loaded window so that it covers the rows at the top of the view (one row above as a margin).
	protected virtual void LateUpdate()
	{
		if (scrollView == null || scrollView.panel == null || mData.Count <= mLoaded || cellHeight <= 0f) return;
		Vector3 top = Content.InverseTransformPoint(scrollView.panel.worldCorners[1]);
		int first = Mathf.FloorToInt((-top.y + cellHeight * 0.5f) / cellHeight) - 1;
		first = Mathf.Clamp(first, 0, Mathf.Max(0, mData.Count - poolSize));
		if (first == mStartIndex) return;
		mStartIndex = first;
		Bind();
		scrollView.UpdateScrollbars();
	}
}
