/*
 * Combines the node's boolean inputs by the chosen gate type on each Update and writes the one
 * result to every boolean output contact. And and Or variants scan all inputs and skip any that
 * aren't boolean contacts. Xor variants and Not read fixed input slots, which shift when the
 * parent container is an achievement container. Nand, Nor and XNor are computed as And, Or and Xor
 * and inverted at the end. The gate type is saved in the node's XML as its integer value.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;

namespace HarborMaster
{
    [NodeEditor("Logic Node", "Logic/")]
    [NodeOutputContact("Value", typeof(CBoolContact))]
    public class CQuestLogicNode : CQuestNode
    {
        /// <summary>
        /// Serialize stores these by ordinal, so inserting or reordering members changes what saved
        /// nodes mean.
        /// </summary>
        public enum LogicType
        {
            And,
            Or,
            Not,
            Xor,
            XNor,
            Nor,
            Nand,
        }

        private LogicType m_Type;

        public LogicType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public override void Update()
        {
            base.Update();
            // This start value is the result when no boolean input exists: And gives true and Or
            // gives false, so after inversion Nand gives false and Nor gives true.
            bool allEnabled = true;
            if (Type == LogicType.Or || Type == LogicType.Nor)
            {
                allEnabled = false;
            }

            if (Type == LogicType.And || Type == LogicType.Nand || Type == LogicType.Nor || Type == LogicType.Or)
            {
                foreach (CNodeContact input in m_Inputs)
                {
                    CGenericNodeContactValue<bool> boolContact = input as CGenericNodeContactValue<bool>;
                    if (boolContact == null)
                        continue;

                    // Each branch stops at the first input that decides the result: a false one
                    // for And and Nand, a true one for Or and Nor.
                    if (Type == LogicType.And || Type == LogicType.Nand)
                    {
                        if (!boolContact.Value)
                        {
                            allEnabled = false;
                            break;
                        }
                    }
                    else if (Type == LogicType.Or || Type == LogicType.Nor)
                    {
                        if (boolContact.Value)
                        {
                            allEnabled = true;
                            break;
                        }
                    }
                }
            }
            else if (Type == LogicType.Xor || Type == LogicType.XNor)
            {
                allEnabled = false;
                // Only two inputs are compared. With fewer than two, or a non-boolean contact, the
                // result stays false before inversion, so XNor then outputs true.
                if (m_Inputs.Count >= 2)
                {
                    if (ParentContainer.IsAchievementContainer)
                    {
                        // Ignore first input - DEFINITION as enabled
                        if (m_Inputs.Count >= 3)
                        {
                            CGenericNodeContactValue<bool> boolContact0 = m_Inputs[0] as CGenericNodeContactValue<bool>;
                            CGenericNodeContactValue<bool> boolContact1 = m_Inputs[1] as CGenericNodeContactValue<bool>;

                            // In achievement containers the XOR is taken over inputs 1 and 2 and
                            // input 0 is not used, so at least three inputs are needed.
                            boolContact0 = boolContact1;
                            boolContact1 = m_Inputs[2] as CGenericNodeContactValue<bool>;

                            if (boolContact0 != null && boolContact1 != null)
                            {
                                // Example: true and false give (true) && !(false) = true; two
                                // trues give false, which XNor inverts to true.
                                allEnabled = (boolContact0.Value || boolContact1.Value) && !(boolContact0.Value && boolContact1.Value);
                            }
                        }
                    }
                    else
                    {
                        CGenericNodeContactValue<bool> boolContact0 = m_Inputs[0] as CGenericNodeContactValue<bool>;
                        CGenericNodeContactValue<bool> boolContact1 = m_Inputs[1] as CGenericNodeContactValue<bool>;

                        if (boolContact0 != null && boolContact1 != null)
                        {
                            allEnabled = (boolContact0.Value || boolContact1.Value) && !(boolContact0.Value && boolContact1.Value);
                        }
                    }
                }
            } 
            else if (Type == LogicType.Not)
            {
                allEnabled = false;
                if (m_Inputs.Count >= 1)
                {
                    CGenericNodeContactValue<bool> boolContact0 = m_Inputs[0] as CGenericNodeContactValue<bool>;
                    if (ParentContainer.IsAchievementContainer)
                    {
                        // Ignore first input - DEFINITION as enabled
                        if (boolContact0 == null && m_Inputs.Count >= 2)
                        {
                            // Input 1 is used only when input 0 is not a boolean contact;
                            // otherwise input 0 is negated as usual.
                            boolContact0 = m_Inputs[1] as CGenericNodeContactValue<bool>;
                        }
                    }
                    
                    if (boolContact0 != null)
                    {
                        allEnabled = !boolContact0.Value;
                    }
                }
            }

            // Invert the output
            if (Type == LogicType.Nand || Type == LogicType.Nor || Type == LogicType.XNor)
            {
                allEnabled = !allEnabled;
            }

            foreach (CNodeContact output in m_Outputs)
            {
                CGenericNodeContactValue<bool> boolContact = output as CGenericNodeContactValue<bool>;
                if (boolContact != null)
                    boolContact.Value = allEnabled;
            }
        }

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            XmlAttribute logicTypeAttr = new XmlAttribute(myNode);
            logicTypeAttr.Name = "logicType";
            logicTypeAttr.InnerText = ((int)m_Type).ToString();
            myNode.AddAttribute(logicTypeAttr);
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            int logicType;
            // Without the attribute the current type is kept, which for a new node is And, the
            // enum's first member.
            if (XmlHelper.ParseInt(myNode, "logicType", out logicType))
            {
                m_Type = (LogicType)logicType;
            }

        }
    }
}
