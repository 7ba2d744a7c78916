/*
 * Supplies the text for a GUI element from one of three sources. It can be set directly, looked up
 * lazily from the localisation manager by LocaId, or, when ValuesInherited is set, read from the
 * nearest ancestor CGuiTextComponent. A DIRTY flag defers the lookup: setting LocaId marks it, and
 * the next Text read fetches and caches the string. Every change notifies text boxes through
 * onTextSet.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

#region Gui Elements
[AddComponentMenu("DRALAVIAGui/GuiTextComponent")]
[Serializable]
public class CGuiTextComponent : MonoBehaviour
{
    [SerializeField]
    private string m_Text;
    /// <summary>
    /// Any negative id skips the lookup, so Text returns m_Text or the fallback message.
    /// </summary>
    [SerializeField]
    private int m_LocaId = -1;
    [SerializeField]
    private bool m_ValuesInherited; // When set, the text is inherited from the nearest parent text component.

    /// <summary>
    /// Starts DIRTY so the first Text read performs a lookup if LocaId is valid. It is cleared only
    /// after a successful lookup.
    /// </summary>
    private EFlags m_eFlags = EFlags.DIRTY;

    public CGuiTextBox TextBox
    {
        get { return m_TextBox; }
        set
        {
            m_TextBox = value;
            onTextSet();
        }
    }

    private CGuiTextBox m_TextBox;

    public bool ValuesInherited
    {
        get { return m_ValuesInherited; }
        set { m_ValuesInherited = value; }
    }

    public string Text
    {
        get
        {
            // When inheriting, this component's own m_Text and LocaId are ignored.
            if (ValuesInherited)
            {
                return getInheritedValue();
            }
            else
            {
                if ((m_eFlags & EFlags.DIRTY) != 0)
                {
                    // Example: setting LocaId to 5 marks DIRTY, and the next read fetches entry 5
                    // and caches it. Later reads skip the lookup.
                    if (LocaId != int.MinValue && LocaId >= 0)
                    {
                        m_Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(LocaId);
                        m_eFlags &= ~EFlags.DIRTY;
                        // DIRTY is already cleared, so a box that reads Text from its callback
                        // gets the cached string instead of triggering another lookup.
                        onTextSet();
                    }
                }
                if (m_Text != null)
                {
                    return m_Text;
                }
                else
                {
                    // Returned when m_Text is null, such as a negative id with no text set.
                    return "No LocaId set!";
                }
            }
        }
        set
        {
            // DIRTY is left as is, so a pending localisation lookup will overwrite this value on
            // the next read.
            m_Text = value;
            onTextSet();
        }
    }

    public int LocaId
    {
        get
        {
            if (ValuesInherited)
            {
                return getInheritedValueId();
            }
            return m_LocaId;
        }
        set
        {
            m_LocaId = value;
            m_eFlags |= EFlags.DIRTY;
            onTextSet();
        }
    }

    private int getInheritedValueId()
    {
        // Always int.MinValue, which the lookup check in Text rejects.
        return int.MinValue;
    }
    private string getInheritedValue()
    {
        // The search starts at the parent, so this object's own component is skipped.
        if (gameObject != null && gameObject.transform != null && gameObject.transform.parent && gameObject.transform.parent.gameObject)
        {
            GameObject obj = gameObject.transform.parent.gameObject;
            while (obj != null && obj.transform != null)
            {
                CGuiTextComponent label = obj.GetComponent<CGuiTextComponent>();
                if (label != null)
                {
                    // If that ancestor also inherits, this recurses further up; with no ancestor
                    // found, the result is empty.
                    return label.Text;
                }

                if (obj.transform.parent)
                {
                    obj = obj.transform.parent.gameObject;
                }
                else
                {
                    obj = null;
                }
            }
        }
        return string.Empty;
    }

    public CGuiScreen GetScreen()
    {
        return CGuiElement.GetScreen(gameObject);
    }

    /// <summary>
    /// Once m_TextBox is cached, only that box is notified. While none is cached, each call
    /// searches this object and its children again.
    /// </summary>
    private void onTextSet()
    {
        if (m_TextBox != null)
        {
            m_TextBox.OnTextComponentChanged();
        }
        else
        {
            m_TextBox = GetComponent<CGuiTextBox>();
            if (m_TextBox != null)
            {
                m_TextBox.OnTextComponentChanged();
            }
            // GetComponentsInChildren also returns components on this object itself.
            var boxes = GetComponentsInChildren<CGuiTextBox>();
            foreach (var box in boxes)
            {
                box.OnTextComponentChanged();
            }
        }
    }

    ///<summary>
    ///Possible flags.
    ///</summary>
    [Flags]
    private enum EFlags
    {
        NONE    = 0,
        DIRTY   = 1
    }
}
#endregion
