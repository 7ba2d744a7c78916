/*
 * Math node that converts its Float input to an Int output by rounding, flooring or ceiling. The
 * chosen mode is stored as the XML attribute "convert", so it survives saving and loading the
 * graph.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using UnityEngine;
using HarborMaster;

[NodeEditor("Float To Int", "Math/")]
[NodeInputContact("Float", typeof(CFloatContact))]
[NodeOutputContact("Int", typeof(CIntContact))]
public class CQuestFloatToIntNode : CQuestNode
{
    public enum EConvertType
    {
        ROUND,
        FLOOR,
        CEIL
    }

    EConvertType m_ConvertType = EConvertType.ROUND;

    public EConvertType ConvertType
    {
        get { return m_ConvertType; }
        set { m_ConvertType = value; }
    }

    public override void Update()
    {
        base.Update();

        CGenericNodeContactValue<float> input = GetInput("Float") as CGenericNodeContactValue<float>;
        CGenericNodeContactValue<int> outputContact = GetOutput("Int") as CGenericNodeContactValue<int>;

        // FLOOR of -1.5 gives -2 and CEIL gives -1; any other mode goes to ROUND.
        switch (m_ConvertType)
        {
            case EConvertType.FLOOR:
                outputContact.Value = Mathf.FloorToInt(input.Value);
                break;
            case EConvertType.CEIL:
                outputContact.Value = Mathf.CeilToInt(input.Value);
                break;
            default:
                // Mathf.RoundToInt returns the even number for values ending in .5, so 2.5 gives 2
                // and 3.5 gives 4.
                outputContact.Value = Mathf.RoundToInt(input.Value);
                break;
        }
    }

    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlHelper.AddAttribute(myNode, "convert", m_ConvertType.ToString());
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        EConvertType temp = EConvertType.ROUND;
        // The mode is replaced only when ParseEnum reports success, so a missing or unknown
        // attribute keeps the current mode.
        if (XmlHelper.ParseEnum<EConvertType>(myNode, "convert", out temp))
        {
            m_ConvertType = temp;
        }
    }
}
