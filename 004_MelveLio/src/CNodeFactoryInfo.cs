using System;

/// <summary>
/// Class for holding information about a factory class and its usage.
/// </summary>
public class CNodeFactoryInfo
{
    private Type m_Type;
    /// <summary>
    /// Type is paired with FactoryName and created through Activator, so it needs a public
    /// parameterless constructor.
    /// </summary>
    public Type Type
    {
        get { return m_Type; }
        set { m_Type = value; }
    }

    private string m_FactoryName;
    public string FactoryName
    {
        get { return m_FactoryName; }
        set { m_FactoryName = value; }
    }
    public CNodeFactoryInfo(string factoryName, Type type)
    {
        m_FactoryName = factoryName;
        m_Type = type;
    }
}
