/// <summary>
/// The kind of a DataNode. Symbols and quoted strings are both kString.
/// </summary>
public enum DataNodeType
{
	kInt,
	kFloat,
	kString,
	kArray,
}
