/*
 * Plain data holder for touch keyboard text entry options: single line, not secure, autocorrection
 * on and empty text unless changed.
 */
using UnityEngine;

public class CTextFieldModificationParams
{
	public TouchScreenKeyboardType keyboardType;
	public bool multiline = false;
	public bool secure = false;
	public bool alert = false;
	public string text = string.Empty;
	public bool autocorrection = true;
	public string textPlaceholder = string.Empty;
}
