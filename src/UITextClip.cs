/*
 * Left-aligns a label in its parent panel's clip region and, when the label is wider than the
 * region, truncates it with an ellipsis while keeping bracketed markup. OnLabelDataUpdated strips
 * the tags with StripTags, grows a plain prefix until it nearly fills the region, puts the
 * recorded tags back at their original indices and realigns.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITextClip : MonoBehaviour
{
    private Vector3 defaultPosition;

    private UILabel label;

    private UIPanel boundingPanel;

    private void Awake()
    {
        label = GetComponent<UILabel>();
        boundingPanel = NGUITools.FindInParents<UIPanel>(base.gameObject);
        defaultPosition = base.transform.localPosition;
    }

    [ContextMenu("Reapply Clip")]
    public void OnLabelDataUpdated()
    {
        // baseClipRegion holds center x, y then width, height, so this puts the label's left edge
        // on the region's left edge: clip x 0, width 200, label width 80 gives x -60.
        defaultPosition.x = boundingPanel.baseClipRegion.x - boundingPanel.baseClipRegion.z / 2f + label.localSize.x / 2f;
        base.transform.localPosition = defaultPosition;
        if (label.localSize.x > boundingPanel.baseClipRegion.z)
        {
            string text = label.text;
            Dictionary<int, string> tags;
            string text2 = StripTags(text, out tags);
            int num = 0;
            label.text = string.Empty;
            // Stops at the first prefix whose width reaches the region width minus 50, leaving
            // room for the ellipsis.
            while (label.localSize.x < boundingPanel.baseClipRegion.z - 50f)
            {
                label.text = text2.Substring(0, num);
                num++;
            }
            // Tag keys are indices in the original string, so inserting in increasing order
            // restores each tag's position; tags beyond the truncated end are dropped. Example:
            // [b]Hello[/b] cut to Hel becomes [b]Hel, since [/b] started at index 8.
            for (int i = 0; i < label.text.Length; i++)
            {
                string value;
                if (tags.TryGetValue(i, out value))
                {
                    label.text = label.text.Substring(0, i) + value + label.text.Substring(i, label.text.Length - i);
                }
            }
            label.text += "...";
            defaultPosition.x = boundingPanel.baseClipRegion.x - boundingPanel.baseClipRegion.z / 2f + label.localSize.x / 2f;
            base.transform.localPosition = defaultPosition;
        }
    }

    private string StripTags(string s, out Dictionary<int, string> tags)
    {
        // Returns the text outside brackets plus any unclosed tags at the end; tags maps the
        // original index of each closed tag's opening bracket to its full text. Nested brackets
        // close innermost first, and a closing bracket with none open is dropped.
        tags = new Dictionary<int, string>();
        string text = string.Empty;
        int num = 0;
        List<int> list = new List<int>();
        List<string> list2 = new List<string>();
        int num2 = 0;
        foreach (char c in s)
        {
            if (c == '[')
            {
                num++;
                list.Add(num2);
                list2.Add(c.ToString());
            }
            else if (c == ']')
            {
                if (num > 0)
                {
                    num--;
                    int key = list[num];
                    tags[key] = list2[num] + c;
                    list.RemoveAt(num);
                    list2.RemoveAt(num);
                }
            }
            else if (num > 0)
            {
                list2[num - 1] += c;
            }
            else
            {
                text += c;
            }
            num2++;
        }
        foreach (string item in list2)
        {
            text += item;
        }
        return text;
    }
}
