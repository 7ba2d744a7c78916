/*
 * Ties the keyboard text held by CInputManager to a set of registered input forms, with one form
 * current at a time. Update is meant to run every frame. It trims the keyboard text to the current
 * form's limit, drops characters outside its allowed set and stores the result as the form's plain
 * text. It then writes that text, masked for secret forms, to the form's box with an optional
 * blinking cursor, and reports whether the plain text changed. ChangeInputObject switches to
 * another registered form, takes over its limits and restarts keyboard editing with its text.
 * Forms that are not current are edited directly through SetInputText.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGuiTextInput {
    public bool EnableCursor {
        get { return _enableCursor; }
        set { _enableCursor = value; }
    }

    /// <summary>
    /// Forms can be found by their text box only if they are registered here. The first comes from
    /// the constructor and the rest from AddTextBox.
    /// </summary>
    private List<CGuiTextInputForm> m_InputForms;
    private CGuiTextInputForm m_currentInputForm;
    /// <summary>
    /// Copied from the current form and refreshed whenever the form changes.
    /// </summary>
    private int _maxChars;
    private bool _enableCursor = true;
    /// <summary>
    /// Seconds per cursor on or off phase.
    /// </summary>
    private float _cursorSpeed = 0.3f;
    private float _blinkTimer;
    private bool _showCursor = true;
    private List<char> _allowedChars;
    /// <summary>
    /// The last plain text reported by Update. It starts as null, so the first Update returns true
    /// even when the text is empty.
    /// </summary>
    private string _cachedText;

    public CGuiTextInput(CGuiTextInputForm _InputForm, bool _EnableCursor = true, float _CursorSpeed = 0.3f, bool _startTextModification = false) {
        m_InputForms = new List<CGuiTextInputForm>();
        m_InputForms.Add(_InputForm);

        _enableCursor = _EnableCursor;
        _cursorSpeed = _CursorSpeed;

        m_currentInputForm = _InputForm;
        _maxChars = m_currentInputForm.m_iMaxChars;

        // The allowed characters are copied into a list, so later edits to the form's array have
        // no effect on this input. When a form has no set, it has no restriction.
        if (m_currentInputForm.m_allowedChars != null) {
            _allowedChars = new List<char>(m_currentInputForm.m_allowedChars);
        }

        // Keyboard editing opens only on request. Secret forms turn off autocorrection and turn on
        // secure entry.
        if (_startTextModification) {
            var inputTextFieldParams = new CTextFieldModificationParams();
            inputTextFieldParams.text = _InputForm.m_InputTextBox.Text;
            inputTextFieldParams.keyboardType = _InputForm.m_KeyboardType;
            inputTextFieldParams.autocorrection = !_InputForm.m_bEnableSecretString;
            inputTextFieldParams.multiline = false;
            inputTextFieldParams.secure = _InputForm.m_bEnableSecretString;
            inputTextFieldParams.alert = false;
            inputTextFieldParams.textPlaceholder = string.Empty;
            CInputManager.Instance.StartTextFieldModification(inputTextFieldParams);
        }
    }

    public bool Update() {
        // The text is trimmed before filtering. Example: with a limit of 5, "abcdefg" becomes
        // "abcde".
        if (CInputManager.Instance.KeyboardText.Length > _maxChars) {
            CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Substring(0, _maxChars);
        }

        if (_allowedChars != null) {
            // Disallowed characters are collected first and then removed with Replace, which
            // removes every occurrence. Example: with only digits allowed, "1a2a" collects 'a'
            // twice and becomes "12", and the second Replace changes nothing.
            var toRemove = new List<char>();
            var current = CInputManager.Instance.KeyboardText;
            for (var i = 0; i < current.Length; i++) {
                var c = current[i];
                if (!_allowedChars.Contains(c)) {
                    toRemove.Add(c);
                }
            }

            foreach (var c in toRemove) {
                CInputManager.Instance.KeyboardText = CInputManager.Instance.KeyboardText.Replace(c.ToString(), string.Empty);
            }
        }

        // The filtered text is written back to KeyboardText, so the keyboard keeps the cleaned-up
        // version.
        m_currentInputForm.m_sPlainText = CInputManager.Instance.KeyboardText;
        if (m_currentInputForm.m_bEnableSecretString) {
            // Secret forms show GetVisibleInput of the plain text instead of the plain text
            // itself.
            m_currentInputForm.m_InputTextBox.Text = CUnityUtils.GetVisibleInput(m_currentInputForm.m_sPlainText);
        } else {
            m_currentInputForm.m_InputTextBox.Text = m_currentInputForm.m_sPlainText;
        }

        //blink cursor
        if (EnableCursor) {
            // The timer is checked before this frame's delta is added, and the period is
            // subtracted rather than reset, so leftover time carries over. Example: with a speed
            // of 0.3 and a timer of 0.35, the cursor toggles and 0.05 remains. At most one toggle
            // happens per frame.
            if (_blinkTimer >= _cursorSpeed) {
                _blinkTimer = _blinkTimer - _cursorSpeed;
                _showCursor = !_showCursor;
            }
            _blinkTimer = _blinkTimer + CUtils.DeltaTime;

            if (_showCursor == true) {
                // The cursor is added only to the displayed text. The plain text and change
                // detection never see it.
                m_currentInputForm.m_InputTextBox.Text = m_currentInputForm.m_InputTextBox.Text + "|";
            }
        }

        //input changed?
        if (_cachedText != m_currentInputForm.m_sPlainText) {
            _cachedText = m_currentInputForm.m_sPlainText;
            return true; //text changed
        }
        return false; //no changes, no update
    }

    public string GetInputText() {
        return GetInputText(m_currentInputForm, false);
    }

    public string GetInputText(bool _plainText) {
        return GetInputText(m_currentInputForm, _plainText);
    }

    /// <summary>
    /// Finds the form by its text box. An unregistered box returns an empty string.
    /// </summary>
    public string GetInputText(CGuiTextBox _textObj, bool _plainText) {
        CGuiTextInputForm _inputForm;
        foreach (CGuiTextInputForm form in m_InputForms) {
            if (form.m_InputTextBox == _textObj) {
                _inputForm = form;
                return (GetInputText(_inputForm, _plainText));
            }
        }

        return string.Empty;
    }

    public string GetInputText(CGuiTextInputForm _InputFormObj, bool _plainText) {
        // Returns the masked text only for a secret form when plain text was not requested.
        if (_InputFormObj.m_bEnableSecretString && !_plainText) {
            return CUnityUtils.GetVisibleInput(_InputFormObj.m_sPlainText);
        } else {
            return _InputFormObj.m_sPlainText;
        }
    }

    public void SetInputText(CGuiTextBox _textObj, string _text) {
        CGuiTextInputForm _inputForm = null;
        foreach (CGuiTextInputForm form in m_InputForms) {
            if (form.m_InputTextBox == _textObj) {
                _inputForm = form;
                break;
            }
        }

        if (_inputForm == null) {
            CDralaviaDebug.LogWarning("The given textbox was not registered: " + _textObj);
        } else {
            // The current form's text goes through the keyboard text, so the next Update applies
            // the limit and filter and then displays it. Other forms are set directly, without any
            // limit or filter.
            if (_inputForm == m_currentInputForm) {
                SetForceText(_text);
                return;
            }

            _inputForm.m_sPlainText = _text;
            if (_inputForm.m_bEnableSecretString) {
                _inputForm.m_InputTextBox.Text = CUnityUtils.GetVisibleInput(_text);
            } else {
                _inputForm.m_InputTextBox.Text = _text;
            }
        }
    }

    public void SetForceText(string _text) {
        // Only the keyboard text changes here. The form and its box pick it up on the next Update.
        CInputManager.Instance.KeyboardText = _text;
    }

    public void ChangeInputObject(CGuiTextBox _textBox) {
        CDralaviaDebug.Log("ChangeInputObject: " + _textBox.name);
        // Saves the current form before switching. Resetting the display text to GetInputText()
        // also removes any cursor that Update appended.
        m_currentInputForm.m_InputTextBox.Text = GetInputText();
        m_currentInputForm.m_sPlainText = GetInputText(true);
        // If the box is not registered, the current form stays the same and keyboard editing is
        // not restarted.
        foreach (CGuiTextInputForm _inputForm in m_InputForms) {
            if (_inputForm.m_InputTextBox == _textBox) {
                m_currentInputForm = _inputForm;
                CDralaviaDebug.Log("change: " + m_currentInputForm.m_InputTextBox.Text);

                _maxChars = m_currentInputForm.m_iMaxChars;
                // Allowed characters follow the new form; a form without a set has no restriction.
                if (m_currentInputForm.m_allowedChars != null) {
                    _allowedChars = new List<char>(m_currentInputForm.m_allowedChars);
                } else {
                    _allowedChars = null;
                }

                var inputTextFieldParams = new CTextFieldModificationParams();
                // The keyboard reopens with the display text, or with the plain text for secret
                // forms, whose display text is masked.
                inputTextFieldParams.text = m_currentInputForm.m_bEnableSecretString ? m_currentInputForm.m_sPlainText : m_currentInputForm.m_InputTextBox.Text;
                inputTextFieldParams.keyboardType = m_currentInputForm.m_KeyboardType;
                inputTextFieldParams.autocorrection = !m_currentInputForm.m_bEnableSecretString;
                inputTextFieldParams.multiline = false;
                inputTextFieldParams.secure = m_currentInputForm.m_bEnableSecretString;
                inputTextFieldParams.alert = false;
                inputTextFieldParams.textPlaceholder = string.Empty;
                CInputManager.Instance.StartTextFieldModification(inputTextFieldParams);

                break;
            }
        }
    }

    public void AddTextBox(CGuiTextInputForm _InputForm) {
        // There is no duplicate check, so lookups by text box return the first match.
        m_InputForms.Add(_InputForm);
    }
}
