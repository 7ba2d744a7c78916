using System;

/// <summary>
/// Names a node contact class for CNodeFactory, so graphs can store the contact by this name.
/// </summary>
[AttributeUsage( AttributeTargets.Class )]
public class ContactFactoryAttribute : Attribute
{
    private string m_FactoryName;
    public ContactFactoryAttribute( string factoryName )
    {
        m_FactoryName = factoryName;
    }

    public string FactoryName
    {
        get { return m_FactoryName; }
        set { m_FactoryName = value; }
    }
}
