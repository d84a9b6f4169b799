// Stand-in for uScript's editor attributes NodePath and FriendlyName: they only label graphs and nodes.
using System;

[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public sealed class NodePathAttribute : Attribute
{
	public readonly string path;

	public NodePathAttribute(string path)
	{
		this.path = path;
	}
}

[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public sealed class FriendlyNameAttribute : Attribute
{
	public readonly string name;
	public readonly string description;

	public FriendlyNameAttribute(string name, string description)
	{
		this.name = name;
		this.description = description;
	}
}
