/*
 * Marks a class with a node name and an editor path, on top of what NodeFactoryAttribute receives;
 * the same name goes to both the base constructor and NodeName. Only one may be applied per class,
 * and subclasses do not inherit it. IsTriggerNode defaults to false and CreateOutputExecutionNode
 * to true, and both can be set as named arguments where the attribute is applied.
 */
using System;
using UnityEngine;

namespace HarborMaster
{

    [AttributeUsage(AttributeTargets.Class , Inherited = false)]
    public class NodeEditorAttribute : NodeFactoryAttribute
    {
        private string m_nodeName;
        private string m_editorPath;
        private bool m_bIsTrigger = false;
        private bool m_bCreateOutputExecutionNode = true;

        public NodeEditorAttribute(string name, string editorPath) :
            base(name) 
        {
            m_nodeName = name;
            m_editorPath = editorPath;
        }
        
        public string NodeName
        {
            get { return m_nodeName; }
            set { m_nodeName = value; }
        }

        public string EditorPath
        {
            get { return m_editorPath; }
            set { m_editorPath = value; }
        }

        public bool IsTriggerNode
        {
            get { return m_bIsTrigger; }
            set { m_bIsTrigger = value; }
        }

        public bool CreateOutputExecutionNode
        {
            get { return m_bCreateOutputExecutionNode; }
            set { m_bCreateOutputExecutionNode = value; }
        }
    }

}
