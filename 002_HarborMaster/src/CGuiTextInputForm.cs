/*
 * Holds one text input's box, character limit (200 by default), secret flag, allowed characters,
 * keyboard type and unmasked text.
 */
using UnityEngine;

public class CGuiTextInputForm {
    public CGuiTextBox m_InputTextBox;
    public int m_iMaxChars = 200;
    public bool m_bEnableSecretString;
    public char[] m_allowedChars;
    public TouchScreenKeyboardType m_KeyboardType;

	public string m_sPlainText;

    public CGuiTextInputForm(CGuiTextBox _textBox) {
        m_InputTextBox = _textBox;
    }
}
