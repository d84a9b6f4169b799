using System;
using System.Globalization;
using System.Text;

/// <summary>
/// One node of a DTA array: an int, a float, a string (a symbol or a "quoted string") or a nested
/// array. DataArray cuts its text into nodes and makes each one from its slice of the text.
/// </summary>
public class DataNode
{
	private DataNodeType type;

	/// <summary>
	/// The node's text as written, which ToString gives back for every kind but arrays.
	/// </summary>
	private string text;

	private int intVal = 0;
	private float floatVal = 0;
	private string stringVal = string.Empty;
	private DataArray arrayVal = null;

	/// <summary>
	/// Parses text[start, start + length): "(" starts an array, a double quote a quoted string, a
	/// number is an int or a float, anything else is a symbol. In strings and symbols a backslash
	/// keeps the next character and unescaped double quotes are dropped.
	/// </summary>
	public DataNode(string text, int start, int length)
	{
		this.text = text.Substring(start, length);

		if (length > 0 && text[start] == '(')
		{
			type = DataNodeType.kArray;
			arrayVal = new DataArray(text, start, length);
			arrayVal.SetNode(this);
		}
		else if (length > 0 && text[start] != '"' && LooksNumeric(this.text) && int.TryParse(this.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intVal))
		{
			type = DataNodeType.kInt;
			floatVal = intVal;
		}
		else if (length > 0 && text[start] != '"' && LooksNumeric(this.text) && float.TryParse(this.text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatVal))
		{
			type = DataNodeType.kFloat;
			intVal = (int)floatVal;
		}
		else
		{
			type = DataNodeType.kString;
			stringVal = Unescape(this.text);
		}
	}

	public DataNodeType GetDataType()
	{
		return type;
	}

	/// <summary>
	/// A float is truncated. A string is read as a number when it holds one, else as 0, so a
	/// symbol such as kText reads as 0. An array reads as 0.
	/// </summary>
	public int Int()
	{
		switch (type)
		{
			case DataNodeType.kInt:
			case DataNodeType.kFloat:
				return intVal;
			case DataNodeType.kString:
				int i;
				if (int.TryParse(stringVal, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				{
					return i;
				}
				float f;
				if (LooksNumeric(stringVal) && float.TryParse(stringVal, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				{
					return (int)f;
				}
				return 0;
		}
		return 0;
	}

	/// <summary>
	/// An int is widened. A string is read as a number when it holds one, else as 0. An array reads
	/// as 0.
	/// </summary>
	public float Float()
	{
		switch (type)
		{
			case DataNodeType.kInt:
			case DataNodeType.kFloat:
				return floatVal;
			case DataNodeType.kString:
				float f;
				if (LooksNumeric(stringVal) && float.TryParse(stringVal, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				{
					return f;
				}
				return 0;
		}
		return 0;
	}

	/// <summary>
	/// A string without its quotes and escapes; a number as written; an array serialised.
	/// </summary>
	public string String()
	{
		switch (type)
		{
			case DataNodeType.kString:
				return stringVal;
			case DataNodeType.kArray:
				return arrayVal.ToString();
		}
		return text;
	}

	/// <summary>
	/// The nested array, whose Node() is this node; null for any other kind.
	/// </summary>
	public DataArray Array()
	{
		return arrayVal;
	}

	/// <summary>
	/// Serialises the node so that DataArray can parse it back: an array from its current nodes,
	/// any other node as it was written.
	/// </summary>
	public override string ToString()
	{
		if (type == DataNodeType.kArray)
		{
			return arrayVal.ToString();
		}
		return text;
	}

	/// <summary>
	/// Only text that starts like a number is handed to the number parsers, so symbols such as
	/// "Infinity" or "NaN" stay strings.
	/// </summary>
	private static bool LooksNumeric(string s)
	{
		if (s.Length == 0)
		{
			return false;
		}
		char c = s[0];
		if (c == '-' || c == '+' || c == '.')
		{
			if (s.Length < 2)
			{
				return false;
			}
			c = s[1];
			if (c == '.' && s.Length > 2)
			{
				c = s[2];
			}
		}
		return c >= '0' && c <= '9';
	}

	private static string Unescape(string s)
	{
		if (s.IndexOf('\\') < 0 && s.IndexOf('"') < 0)
		{
			return s;
		}
		StringBuilder sb = new StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\\')
			{
				if (i + 1 < s.Length)
				{
					sb.Append(s[++i]);
				}
			}
			else if (c != '"')
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}
}
