using System;

/// <summary>
/// Declares an input contact of a node class for the node editor, by name and contact type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class NodeInputContactAttribute : HarborMaster.NodeContactAttribute
{
	public NodeInputContactAttribute(string name, Type type)
		: base(name, CNodeContact.ContactTypeEnum.Input, type)
	{
	}
}
