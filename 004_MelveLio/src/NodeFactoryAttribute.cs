/*
 * Marks a method with a factory name that FactoryName can read or change; it applies only to
 * methods and is not inherited.
 */
using System;

[AttributeUsage( AttributeTargets.Method, Inherited = false )]
public class NodeFactoryAttribute : Attribute
{
    private string m_FactoryName;
    public NodeFactoryAttribute( string factoryName )
    {
        m_FactoryName = factoryName;
    }

    public string FactoryName
    {
        get { return m_FactoryName; }
        set { m_FactoryName = value; }
    }
}
