using System;

/// <summary>
/// Names a node link class for CNodeFactory, so graphs can store the link by this name.
/// </summary>
[AttributeUsage( AttributeTargets.Class )]
public class LinkFactoryAttribute : Attribute
{
    private string m_FactoryName;
    public LinkFactoryAttribute( string factoryName )
    {
        m_FactoryName = factoryName;
    }

    public string FactoryName
    {
        get { return m_FactoryName; }
        set { m_FactoryName = value; }
    }
}
