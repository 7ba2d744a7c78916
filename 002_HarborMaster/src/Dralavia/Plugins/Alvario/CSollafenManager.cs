/*
 * Owns the Sollafen plugin wrapper and the per-language Sollafen configs, and turns the wrapper's
 * callbacks into async responses. When the manager is added, it loads the config XML, picks the
 * real plugin prefab or the dummy wrapper depending on a global flag, and initialises the wrapper
 * with the config for the current language. Login and Register forward to the wrapper. Their
 * callbacks update IsLoggedIn and raise delegateLoginResponse or delegateRegisterResponse with
 * either a COkResponse or an error response. Callers subscribe to these delegates before calling
 * in, as the link-account procedure does.
 */
using Dralavia.Plugins.Alvario;
using Dralavia.Xml;
using System;
using System.Collections.Generic;
using UnityEngine;

using HarborMaster;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenManager : CDralaviaManagerBase
	{
		private static CSollafenManager sInstance;

		private ISollafenPluginWrapper sollafenPluginWrapper;
		/// <summary>
		/// Keyed by each config element's "id" attribute; a later element with the same id replaces
		/// an earlier one.
		/// </summary>
		private Dictionary<string, CSollafenConfig> config = new Dictionary<string, CSollafenConfig>();
		/// <summary>
		/// Filled on the first GetSollafenConfig call and returned as-is after that.
		/// </summary>
		private CSollafenConfig cachedUppConfig;

		public CDralaviaGenericDelegate<Action<CAsyncResponse>> delegateLoginResponse = new CDralaviaGenericDelegate<Action<CAsyncResponse>>();
		public CDralaviaGenericDelegate<Action<CAsyncResponse>> delegateRegisterResponse = new CDralaviaGenericDelegate<Action<CAsyncResponse>>();

		public static CSollafenManager Instance
		{
			get { return sInstance; }
		}

		private bool isLoggedIn;
		public bool IsLoggedIn
		{
			get { return this.isLoggedIn; }
		}

		protected override void OnAddManager()
		{
			base.OnAddManager();
			sInstance = this;

			// The configs must be loaded first, because Init below reads the config selected for
			// the current language.
			LoadConfigFile();

			// When the flag is off, the dummy wrapper makes every login and registration succeed.
			if (CRGlobals.SOLLAFEN_CONNECTION_ENABLED)
			{
				sollafenPluginWrapper = CreateSollafenPluginWrapper();
			}
			else
			{
				sollafenPluginWrapper = new CDummySollafenPluginWrapper();
			}

			CSollafenConfig upConfig = GetSollafenConfig();
			sollafenPluginWrapper.Init(upConfig.appKey, upConfig.appSecret, upConfig.oauthHost);
		}

		private ISollafenPluginWrapper CreateSollafenPluginWrapper()
		{
			string prefabPath = "SollafenPluginWrapper";
			GameObject prefab = Resources.Load(prefabPath) as GameObject;
			CDralaviaDebug.Assert(prefab != null, "Prefab " + prefabPath + " not found!");

			GameObject pluginWrapperGameObject = GameObject.Instantiate(prefab) as GameObject;
			CDralaviaDebug.Assert(pluginWrapperGameObject != null, "Prefab " + prefabPath + " could not be instantiated!");

			ISollafenPluginWrapper pluginWrapper = pluginWrapperGameObject.GetComponent(typeof(ISollafenPluginWrapper)) as ISollafenPluginWrapper;
			CDralaviaDebug.Assert(pluginWrapper != null, "Cannot find ISollafenPluginWrapper component on game object.");

			// Keeps the wrapper's game object alive across scene loads.
			GameObject.DontDestroyOnLoad(pluginWrapperGameObject);

			return pluginWrapper;
		}

		public CSollafenConfig GetSollafenConfig()
		{
			if (cachedUppConfig == null)
			{
				// load config depending on current language (e.g. "en")
				string uppConfigKey = CLanguageManager.Instance.twoLetterCode;
				if (config.ContainsKey(uppConfigKey))
				{
					cachedUppConfig = config[uppConfigKey];
				}
				else // fall back to default language
				{
					CDralaviaDebug.LogWarning("There is no sollafen config for current language " + uppConfigKey + "! Falling back to sollafen config for default language.");
					uppConfigKey = CLanguageManager.Instance.defaultLanguageTwoLetterCode;
					// This fallback needs a config for the default language; if there is none, the
					// dictionary indexer throws.
					cachedUppConfig = config[uppConfigKey];
				}
			}

			return cachedUppConfig;
		}

		public void Login(string _username, string _password)
		{
			sollafenPluginWrapper.OAuthLogin(_username, _password, _OnOAuthLoginResponse);
		}

		public void Logout()
		{
			this.isLoggedIn = false;
		}

		private void _OnOAuthLoginResponse(bool _success, string _message)
		{
			// Login success sets IsLoggedIn, while Logout only clears the flag.
			this.isLoggedIn = _success;

			CAsyncResponse response = null;
			if (_success)
			{
				response = new COkResponse();
			}
			else
			{
				// XML markup in the message is replaced with spaces before it becomes error -52.
				_message = CMiscUtils.RemoveXmlMarkup(_message, " ");
				response = new CErrorResponse(-52, _message);
			}

			// With no valid subscriber, the response is dropped.
			if (delegateLoginResponse != null && delegateLoginResponse.Valid)
			{
				delegateLoginResponse.Invoke(response);
			}
		}

		public void Register(string _username, string _password, string _email)
		{
			sollafenPluginWrapper.OAuthRegister(_username, _password, _email, _OnOAuthRegisterResponse);
		}

		private void _OnOAuthRegisterResponse(bool _success, string _message)
		{
			// A successful registration also counts as logged in.
			this.isLoggedIn = _success;

			CAsyncResponse response = null;
			if (_success)
			{
				response = new COkResponse();
			}
			else
			{
				_message = CMiscUtils.RemoveXmlMarkup(_message, " ");
				// A failed registration uses CSollafenRegisterErrorResponse, whose constructor
				// parses the message into per-field errors.
				response = new CSollafenRegisterErrorResponse(-53, _message);
			}

			if (delegateRegisterResponse != null && delegateRegisterResponse.Valid)
			{
				delegateRegisterResponse.Invoke(response);
			}
		}

		public string GetAccessToken()
		{
			return sollafenPluginWrapper.GetAccessToken();
		}

		public string GetAccessTokenSecret()
		{
			return sollafenPluginWrapper.GetAccessTokenSecret();
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			sInstance = null;
		}

		private void LoadConfigFile()
		{
			// Each "config" element directly under the loaded root becomes one CSollafenConfig.
			string configPath = "Assets/Resources/Data/" + CRGlobals.SOLLAFEN_CONFIG_FILE;
			CDralaviaDebug.Log("Loading sollafen config file: " + configPath);
			XmlNode configNode = CMiscUtils.LoadXmlFromFile(configPath);

			foreach (XmlNode node in configNode.ChildNodes)
			{
				// Non-element nodes, such as whitespace or comments, and elements with other names
				// are skipped.
				if (node.NodeType == XmlNodeType.Element && node.Name == "config")
				{
					CSollafenConfig loginConfig = new CSollafenConfig(node);
					config[loginConfig.language] = loginConfig;
				}
			}
		}
	}
}
