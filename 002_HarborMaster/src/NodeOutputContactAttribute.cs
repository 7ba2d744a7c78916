using System;

/// <summary>
/// Declares an output contact of a node class for the node editor, by name and contact type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class NodeOutputContactAttribute : HarborMaster.NodeContactAttribute
{
	public NodeOutputContactAttribute(string name, Type type)
		: base(name, CNodeContact.ContactTypeEnum.Output, type)
	{
	}
}
