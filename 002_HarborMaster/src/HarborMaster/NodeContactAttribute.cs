/*
 * Lets a class declare named contacts, each with a contact type and an associated Type.
 * AllowMultiple permits several on one class, and Inherited carries them to subclasses. The values
 * come from the constructor but stay settable.
 */
using System;
using UnityEngine;

namespace HarborMaster
{

	[AttributeUsage(AttributeTargets.Class , AllowMultiple = true, Inherited = true)]
	public class NodeContactAttribute : Attribute 
	{
		private CNodeContact.ContactTypeEnum m_nodeType;
		private string m_contactName;
		private Type m_type;
		
		public NodeContactAttribute(string name, CNodeContact.ContactTypeEnum contactType, Type type) 
		{
			m_contactName = name;
			m_nodeType = contactType;
			m_type = type;
		}

		public CNodeContact.ContactTypeEnum NodeType
		{
			get { return m_nodeType; }
			set { m_nodeType = value; }
		}

		public string ContactName
		{
			get { return m_contactName; }
			set { m_contactName = value; }
		}

		public Type Type
		{
			get { return m_type; }
			set { m_type = value; }
		}
	}

}
