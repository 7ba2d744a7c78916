/*
 * Holds one language's Sollafen settings, read from a single config XML element. The settings are
 * the OAuth host, app id, key and secret, the payment and portal game ids, and the imprint, terms,
 * privacy and password-resend URLs. The constructor fills every field through FromXmlNode.
 */
using Dralavia.Xml;
using UnityEngine;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenConfig
	{
		public string language;

		public string oauthHost;

		public string appId;

		public string appKey;

		public string appSecret;

		public string urlImprint;

		public string urlTos;

		public string urlPrivacy;

		public string urlPasswordResend;

		public string paymentGameId;

		public string portalGameId;

		public CSollafenConfig(XmlNode _node)
		{
			this.FromXmlNode(_node);
		}

		public void FromXmlNode(XmlNode _Node)
		{
			// The language comes from the element's "id" attribute, while every other value is
			// child element text. The app id, key and secret are read from the "upp_"-prefixed
			// children.
			this.language = _Node.Attributes.GetNamedItemSafe("id").InnerText;
			this.paymentGameId = _Node.ChildNodes.GetNamedItemSafe("payment_game_id").InnerText;
			this.portalGameId = _Node.ChildNodes.GetNamedItemSafe("portal_game_id").InnerText;
			this.oauthHost = _Node.ChildNodes.GetNamedItemSafe("oauth_host").InnerText;
			this.appId = _Node.ChildNodes.GetNamedItemSafe("upp_app_id").InnerText;
			this.appKey = _Node.ChildNodes.GetNamedItemSafe("upp_app_key").InnerText;
			this.appSecret = _Node.ChildNodes.GetNamedItemSafe("upp_app_secret").InnerText;
			this.urlImprint = _Node.ChildNodes.GetNamedItemSafe("url_imprint").InnerText;
			this.urlTos = _Node.ChildNodes.GetNamedItemSafe("url_tos").InnerText;
			this.urlPrivacy = _Node.ChildNodes.GetNamedItemSafe("url_privacy").InnerText;
			this.urlPasswordResend = _Node.ChildNodes.GetNamedItemSafe("url_password_resend").InnerText;
		}
	}
}
