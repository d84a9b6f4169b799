using System;
using System.Collections.Generic;
using UnityEngine;

/** DataArray (from p5_lib dta language) plus tools for serializing/deserializing.
 * DataNode lies behind our shiny facade here. It is public for technical reasons.
 **/

public class DataArray
{
	private DataNode[] nodes;

	private DataNode node;

	public DataArray(string text)
	{
		CreateFromString(text, 0, text.Length);
	}
	
	public DataArray(string text, int offset, int length)
	{
		CreateFromString(text, offset, length);
	}
	
	public DataArray()
	{
		nodes = new DataNode[0];
	}

	/** Returns the number of items in this array. */
	public int GetNumNodes()
	{
		return nodes.Length;
	}
	
	/** Returns the ith item in this array */
	public DataNode GetNode(int i)
	{
		return nodes[i];
	}

	public int GetInt(int i)
	{
		return nodes[i].Int();
	}

	public float GetFloat(int i)
	{
		return nodes[i].Float();
	}

	public DataArray GetArray(int i)
	{
		return nodes[i].Array();		
	}

	public string GetString(int i)
	{
		return nodes[i].String();
	}
	
	public bool GetBool(int i)
	{
		return (nodes[i].Int() != 0);
	}
	
	//find an array using the Tag
	public DataArray GetArrayWithTag(string tag)
	{
		// Returns the first child array whose first node is a string equal to the tag; nested
		// empty arrays are skipped.
		for(int i = 0; i < nodes.Length; i++)
		{
			if(nodes[i].GetDataType() == DataNodeType.kArray)
			{
				DataArray childArray = nodes[i].Array();
				
				if(childArray.GetNumNodes() > 0 && childArray.GetNode(0).GetDataType() == DataNodeType.kString)
				{
					if(tag == childArray.GetString(0))
						return childArray;
				}
			}
		}
		
		return null;
	}
	
	//find an array using an Int tag
	public DataArray GetArrayWithTag(int tag)
	{
		for(int i = 0; i < nodes.Length; i++)
		{
			if(nodes[i].GetDataType() == DataNodeType.kArray)
			{
				DataArray childArray = nodes[i].Array();
				
				if(childArray.GetNumNodes() > 0 && childArray.GetNode(0).GetDataType() == DataNodeType.kInt)
				{
					if(tag == childArray.GetInt(0))
						return childArray;
				}
			}
		}
		
		return null;
	}

	public DataNode GetTaggedDataNode(string tag)
	{
		DataArray arr = GetArrayWithTag(tag);
		if (arr != null)
		{
			// The value of a tagged array "(tag value ...)" is its second node; any further nodes
			// are ignored.
			return arr.GetNode(1);
		}
		return null;
	}
	
	//Gets the "value" of a tag.
	public int GetTaggedInt(string tag)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			BeatniksDebugMgr.LogError("Unable to find DTA tag " + tag, BeatniksDebugMgr.Context.kMisc);
			// -1 is the not-found value for ints and floats and can't be told apart from a real
			// -1.
			return -1;
		}
		return node.Int();
	}

	//Gets the "value" of a tag.
	public bool GetTaggedBool(string tag)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			BeatniksDebugMgr.LogError("Unable to find DTA tag " + tag, BeatniksDebugMgr.Context.kMisc);
			return false;
		}
		return (node.Int() != 0);
	}

	//Gets the "value" of a tag.
	public float GetTaggedFloat(string tag)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			BeatniksDebugMgr.LogError("Unable to find DTA tag " + tag, BeatniksDebugMgr.Context.kMisc);
			return -1;
		}
		return node.Float();
	}
	
	public DataArray GetTaggedArray(string tag)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			BeatniksDebugMgr.LogError("Unable to find DTA tag " + tag, BeatniksDebugMgr.Context.kMisc);
			return null;
		}
		return node.Array();
	}

	public DataArray GetTaggedArray(string tag, DataArray defaultArr)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			return defaultArr;
		}
		return node.Array();
	}

	//Gets the "value" of a tag.
	public string GetTaggedString(string tag)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			BeatniksDebugMgr.LogError("Unable to find DTA tag " + tag, BeatniksDebugMgr.Context.kMisc);
			return String.Empty;
		}
		return node.String();
	}
	
	//Gets the "value" of a tag.  If there's a problem, it returns the default value
	public int GetTaggedInt(string tag, int defaultVal)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			return defaultVal;
		}
		return node.Int();
	}

	//Gets the "value" of a tag.  If there's a problem, it returns the default value
	public bool GetTaggedBool(string tag, bool defaultVal)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			return defaultVal;
		}
		return (node.Int() != 0);
	}
	
	//Gets the "value" of a tag.  If there's a problem, it returns the default value
	public string GetTaggedString(string tag, string defaultVal)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			return defaultVal;
		}
		return node.String();
	}
	
	//Gets the "value" of a tag.  If there's a problem, it returns the default value
	public float GetTaggedFloat(string tag, float defaultVal)
	{
		DataNode node = GetTaggedDataNode(tag);
		if (node == null)
		{
			return defaultVal;
		}
		return node.Float();
	}
	
	/** Sets this arrays node, if it has been returned by Node()
	 */
	public void SetNode(DataNode node)
	{
		this.node = node;
	}
	
	/** Returns the node to which this array belongs, if one exists.
	 */
	public DataNode Node()
	{
		return node;
	}
	
	//Parses a UTF-8 string into something the gods can understand
	private void CreateFromString(string text, int offset, int length)
	{
		int pos = offset;
		
		// Mismatched outer parentheses only cause a warning; the first and last characters are
		// skipped either way.
		if(text[pos] != '(')
		{
			BeatniksDebugMgr.LogWarning("Parsing data array not surrounded by parentheses!", BeatniksDebugMgr.Context.kConfig);
		}

		if (text[offset + length -1] != ')')
		{
			BeatniksDebugMgr.LogWarning("Parsing data array not surrounded by parentheses!", BeatniksDebugMgr.Context.kConfig);
		}

		pos++;
		
		List<DataNode> nodesList = new List<DataNode>();
		
		int parenDepth = 0;
		bool sawNode = false;
		int nodeStart = offset;

		bool doublequote = false;
		bool escape = false;

		// The loop stops before the closing paren. Nodes end at spaces that are outside quotes and
		// nested parens, so "(a (b c) \"d e\")" gives three nodes.
		for( ; pos < length+offset-1; pos++ )
		{
			char c = text[pos];
			// A backslash skips the next character, so \" does not toggle quoting. The backslash
			// itself still begins a node.
			if (escape)
			{
				escape = false;
				continue;
			}

			if (c == '\\')
			{
				escape = true;
			}

			if (c== '"')
			{
				doublequote = !doublequote;
			}

			if(c == ' ')
			{
				if (!doublequote && sawNode && parenDepth == 0)
				{
					DataNode node = new DataNode(text, nodeStart, pos-nodeStart);
					nodesList.Add(node);
					sawNode = false;
				} 
			} 
			else
			{
				if (!sawNode)
				{
					sawNode = true;
					nodeStart = pos;
				}
			}

			//if not in doublequote
			if (!doublequote)
			{
				if(c == '(')
				{
					parenDepth++;
				} else if(c == ')') 
				{
					parenDepth--;
				}
			}
		}

		// The last node has no trailing space, so it is added here.
		if(parenDepth == 0 && sawNode)
		{
			if( parenDepth == 0 )
			{
				DataNode node = new DataNode(text, nodeStart, pos-nodeStart);
				nodesList.Add(node);			
				sawNode = false;
			}
		}

		// The nodes are kept even when the brackets or quotes are unbalanced; those cases only log
		// an error.
		nodes = nodesList.ToArray();
		
		if(parenDepth != 0)
		{
			BeatniksDebugMgr.LogError("Mismatched parentheses in DTA!", BeatniksDebugMgr.Context.kConfig);
		}

		if (doublequote)
		{
			BeatniksDebugMgr.LogError("Mismatched quotes in DTA!", BeatniksDebugMgr.Context.kConfig);
		}
	}

	/** Serializes this DataArray object to a string */
	public override string ToString()
	{
		// Every node is followed by a space, the last one included, so "(a b )" is the output.
		String output = String.Empty;
		
		output += "(";
		
		for(int i = 0; i < nodes.Length; i++)
		{
			output += nodes[i].ToString();
			output += " ";
		}
		
		output += ")";
		
		return output;
	}
	
	/// <summary>
	/// Each append copies the whole array, so adding n nodes one at a time costs O(n²).
	/// </summary>
	public void AppendNode(DataNode node)
	{
		List<DataNode> newnodes = new List<DataNode>(nodes);
		newnodes.Add(node);
		nodes = newnodes.ToArray();
	}
	
	public void AppendNodes(List<DataNode> nodes)
	{
		List<DataNode> newnodes = new List<DataNode>(this.nodes);
		newnodes.AddRange(nodes);
		this.nodes = newnodes.ToArray();
	}
	
	public void DeleteNode(DataNode node)
	{
		List<DataNode> newnodes = new List<DataNode>(nodes);
		newnodes.Remove(node);
		nodes = newnodes.ToArray();
	}

	public void CopyNodesFrom(DataArray arr)
	{
		// The array is shared rather than copied; later appends replace this array's reference
		// only, but SetNode-style changes to shared nodes affect both.
		this.nodes = arr.nodes;
	}
}
