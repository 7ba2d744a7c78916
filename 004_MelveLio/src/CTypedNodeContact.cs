/*
 * Abstract node contact that carries a Type and narrows link validation to matching types;
 * serialization is left to the base class.
 */
using System;
using Dralavia.Xml;

public abstract class CTypedNodeContact : CNodeContact
{
	protected Type myType;

	public abstract object GetValueAsObject();
	
	public Type GetContactType()
	{
		return this.myType;
	}
	public override void Serialize(XmlNode myNode)
	{
		base.Serialize(myNode);
	}
	public override void DeSerialize(XmlNode myNode)
	{
		base.DeSerialize(myNode);
	}
	/// <summary>
	/// A link the base accepts is rejected only when both ends are typed contacts with different
	/// Types. The Types are compared with ==, so a subtype does not match its base type. A link
	/// with an untyped end keeps the base result.
	/// </summary>
	public override bool IsValidLink(CNodeLink link)
	{
		CTypedNodeContact startType = link.StartContact as CTypedNodeContact;
		CTypedNodeContact endType = link.EndContact as CTypedNodeContact;
		bool retVal = base.IsValidLink(link);
		if (retVal && startType!=null && endType!=null)
			return startType.GetContactType()==endType.GetContactType();
		return retVal;
	}
}
