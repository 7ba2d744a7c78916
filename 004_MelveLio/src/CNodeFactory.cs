using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Static Factory Class for creating Nodes.
/// </summary>
public static class CNodeFactory
{
    /// <summary>
    /// Factory names and types are kept in lists and searched in a linear scan; when names repeat,
    /// the first registered entry wins.
    /// </summary>
    private static List<CNodeFactoryInfo> m_NodeInfos = new List<CNodeFactoryInfo>();
    private static List<CNodeFactoryInfo> m_ContactInfos = new List<CNodeFactoryInfo>();
    private static List<CNodeFactoryInfo> m_LinkInfos = new List<CNodeFactoryInfo>();

    /// <summary>
    /// Constructor.
    /// </summary>
    static CNodeFactory()
	{
		// Runs once, on first use of the factory, so only assemblies loaded by then are
		// registered.
		RegisterNodes();
	}


    /// <summary>
    /// Gets the list with all mapped nodes.
    /// </summary>
    public static List<CNodeFactoryInfo> NodeInfos
    {
        get{ return m_NodeInfos; }
    }


    /// <summary>
    /// Registers the nodes.
    /// </summary>
    private static void RegisterNodes()
    {
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

        foreach (Assembly myAssembly in assemblies)
        {
            // GetTypes throws ReflectionTypeLoadException if an assembly has types that cannot be
            // loaded; the types that did load are still registered.
            Type[] types;
            try
            {
                types = myAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            foreach (Type t in types)
            {
                if (t == null)
                {
                    continue;
                }
                // The else-if chain puts each type in at most one registry, checked in the order
                // node, contact, link.
                if (t.IsSubclassOf(typeof(CNode)) || t == typeof(CNode))
                {
                    RegisterNodeClass(t);
                }
                else if (t.IsSubclassOf(typeof(CNodeContact)) || t == typeof(CNodeContact))
                {
                    RegisterContactClass(t);
                }
                else if (t.IsSubclassOf(typeof(CNodeLink)) || t == typeof(CNodeLink))
                {
                    RegisterLinkClass(t);
                }
            }
        }
    }

    private static void RegisterNodeClass(Type t)
    {
        // Here the attribute is not inherited, so a subclass without its own attribute is not
        // registered under its base's factory name.
        object[] factoryAttribute = t.GetCustomAttributes(typeof(NodeFactoryAttribute), false);
        if (factoryAttribute != null && factoryAttribute.Length > 0)
        {
            NodeFactoryAttribute att = factoryAttribute[0] as NodeFactoryAttribute;
            CNodeFactoryInfo info = new CNodeFactoryInfo(att.FactoryName, t);
            foreach (CNodeFactoryInfo existing in m_NodeInfos)
            {
                // Duplicate node names are rejected with an error; contact and link names are not
                // checked and are simply added.
                if (existing.FactoryName == info.FactoryName)
                {
                    CDralaviaDebug.LogError("A Node Factory with Factory name " + existing.FactoryName + " was already registered!\nAlready existing type:" + existing.Type.FullName + " tried to add: " + info.Type.FullName);
                    return;
                }
            }
            m_NodeInfos.Add(info);
        }
    }

    private static void RegisterContactClass(Type t)
    {
        object[] factoryAttribute = t.GetCustomAttributes(typeof(ContactFactoryAttribute), true);
        if (factoryAttribute != null && factoryAttribute.Length > 0)
        {
            ContactFactoryAttribute att = factoryAttribute[0] as ContactFactoryAttribute;
            CNodeFactoryInfo info = new CNodeFactoryInfo(att.FactoryName, t);
            m_ContactInfos.Add(info);
        }
    }
    private static void RegisterLinkClass(Type t)
    {
        object[] factoryAttribute = t.GetCustomAttributes(typeof(LinkFactoryAttribute), true);
        if (factoryAttribute != null && factoryAttribute.Length > 0)
        {
            LinkFactoryAttribute att = factoryAttribute[0] as LinkFactoryAttribute;
            CNodeFactoryInfo info = new CNodeFactoryInfo(att.FactoryName, t);
            m_LinkInfos.Add(info);
        }
    }

    //Node 
    #region CNode
    /// <summary>
    /// Gets the type of the Node from the factory name
    /// </summary>
    /// <param name="factoryName">Factory name of the node</param>
    /// <returns></returns>
    public static Type GetTypeForFactoryNameNode(string factoryName)
    {
        foreach (CNodeFactoryInfo info in m_NodeInfos)
        {
            if (info.FactoryName == factoryName)
            {
                return info.Type;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the corresponding factory name of the Node.
    /// </summary>
    /// <param name="type">The node type we want the name of</param>
    /// <returns></returns>
    public static string GetFactoryNameForTypeNode(Type type)
    {
        foreach (CNodeFactoryInfo info in m_NodeInfos)
        {
            if (info.Type == type)
            {
                return info.FactoryName;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates a new node based on the node type we want to create.
    /// </summary>
    /// <param name="factoryName">The factory name of the node we want to create</param>
    /// <returns></returns>
    public static T CreateNode<T>(string factoryName) where T : CNode
    {
        Type t = GetTypeForFactoryNameNode(factoryName);
        // An unknown factory name leaves t null, and Activator.CreateInstance then throws
        // ArgumentNullException instead of returning null.
        return System.Activator.CreateInstance(t) as T;
    }


    /// <summary>
    /// Creates a new node based on the node type we want to create.
    /// </summary>
    /// <param name="type">The node type we want to create</param>
    /// <returns></returns>
    public static T CreateNode<T>(Type type) where T : CNode
    {
        Type t = type;
        return System.Activator.CreateInstance(t) as T;
    }
    #endregion


    //Contact

    #region CNodeContact
    /// <summary>
    /// Gets the type of the Contact from the factory name
    /// </summary>
    /// <param name="factoryName">Factory name of the contact</param>
    /// <returns></returns>
    public static Type GetTypeForFactoryNameContact(string factoryName)
    {
        foreach (CNodeFactoryInfo info in m_ContactInfos)
        {
            if (info.FactoryName == factoryName)
            {
                return info.Type;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the corresponding factory name of the Contact.
    /// </summary>
    /// <param name="type">The contact type we want the name of</param>
    /// <returns></returns>
    public static string GetFactoryNameForTypeContact(Type type)
    {
        foreach (CNodeFactoryInfo info in m_ContactInfos)
        {
            if (info.Type == type)
            {
                return info.FactoryName;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates a new contact based on the contact type we want to create.
    /// </summary>
    /// <param name="factoryName">The factory name of the contact we want to create</param>
    /// <returns></returns>
    public static T CreateContact<T>(string factoryName) where T : CNodeContact
    {
        Type t = GetTypeForFactoryNameContact(factoryName);
        // Throws the same way as CreateNode when the factory name is not registered.
        return System.Activator.CreateInstance(t) as T;
    }


    /// <summary>
    /// Creates a new contact based on the contact type we want to create.
    /// </summary>
    /// <param name="type">The contact type we want to create</param>
    /// <returns></returns>
    public static T CreateContact<T>(Type type) where T : CNodeContact
    {
        Type t = type;
        return System.Activator.CreateInstance(t) as T;
    }
    #endregion

    //Link

    #region CNodeLink
    /// <summary>
    /// Gets the type of the Link from the factory name
    /// </summary>
    /// <param name="factoryName">Factory name of the link</param>
    /// <returns></returns>
    public static Type GetTypeForFactoryNameLink(string factoryName)
    {
        foreach (CNodeFactoryInfo info in m_LinkInfos)
        {
            if (info.FactoryName == factoryName)
            {
                return info.Type;
            }
        }
        return null;
    }


    /// <summary>
    /// Gets the corresponding factory name of the Link.
    /// </summary>
    /// <param name="type">The link type we want the name of</param>
    /// <returns></returns>
    public static string GetFactoryNameForTypeLink(Type type)
    {
        foreach (CNodeFactoryInfo info in m_LinkInfos)
        {
            if (info.Type == type)
            {
                return info.FactoryName;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates a new link based on the link type we want to create.
    /// </summary>
    /// <param name="factoryName">The factory name of the link we want to create</param>
    /// <returns></returns>
    public static T CreateLink<T>(string factoryName) where T : CNodeLink
    {
        Type t = GetTypeForFactoryNameLink(factoryName);
        // Throws the same way as CreateNode when the factory name is not registered.
        return System.Activator.CreateInstance(t) as T;
    }


    /// <summary>
    /// Creates a new link based on the link type we want to create.
    /// </summary>
    /// <param name="type">The link type we want to create</param>
    /// <returns></returns>
    public static T CreateLink<T>(Type type) where T : CNodeLink
    {
        Type t = type;
        return System.Activator.CreateInstance(t) as T;
    }
    #endregion
}
