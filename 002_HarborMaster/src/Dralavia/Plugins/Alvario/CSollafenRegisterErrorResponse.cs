/*
 * A registration error response that tries to read the error text as JSON. The "name", "pass" and
 * "email" entries become per-field messages, and HasAnyInputParameterErrors reports whether any of
 * them is set.
 */
using SimpleJSON;
using UnityEngine;

using HarborMaster;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenRegisterErrorResponse : CErrorResponse
	{
		public const string NAME = "SollafenRegisterErrorResponse";

		public string usernameError;
		public string passwordError;
		public string mailError;

		public CSollafenRegisterErrorResponse(int _errorCode, string _errorText) : base(_errorCode, _errorText)
		{
			// If parsing throws, the fields stay null, so HasAnyInputParameterErrors is false and
			// callers treat the error generically.
			try
			{
				JSONNode json = SimpleJSON.JSON.Parse(_errorText);
				if (json != null)
				{
					this.usernameError = this.StripErrorString(json["name"].Value);
					this.passwordError = this.StripErrorString(json["pass"].Value);
					this.mailError = this.StripErrorString(json["email"].Value);
				}
			}
			catch (System.Exception)
			{
			}
		}

		public bool HasAnyInputParameterErrors
		{
			get
			{
				return !string.IsNullOrEmpty(this.usernameError) 
					|| !string.IsNullOrEmpty(this.passwordError)
					|| !string.IsNullOrEmpty(this.mailError);
			}
		}

		private string StripErrorString(string _text)
		{
			// Cuts the text at its first '<', so "Name taken<br/>" becomes "Name taken". Text
			// without '<' is returned unchanged.
			int colon = _text.IndexOf('<');
			if (colon > -1)
			{
				_text = _text.Substring(0, colon);
			}

			return _text;
		}
	}
}
