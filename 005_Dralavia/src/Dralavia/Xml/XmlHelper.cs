using System;
using System.Globalization;

namespace Dralavia.Xml
{
    /// <summary>
    /// Reading and writing of node attributes, and loading of XML files through the file loader.
    /// Each Parse method returns false and gives the default value when the attribute is missing
    /// or its text does not parse.
    /// </summary>
    public static class XmlHelper
    {
        public static void AddAttribute(XmlNode _Node, string _Name, string _Value)
        {
            XmlAttribute attr = new XmlAttribute(_Node);
            attr.Name = _Name;
            attr.Text = _Value;
            _Node.AddAttribute(attr);
        }

        public static bool ParseString(XmlNode _Node, string _Name, out string _Value)
        {
            return ParseString(_Node, _Name, out _Value, false);
        }

        /// <summary>
        /// A missing attribute goes to the in-game log, unless _Optional is set.
        /// </summary>
        public static bool ParseString(XmlNode _Node, string _Name, out string _Value, bool _Optional)
        {
            XmlNode attr = _Node.Attributes.GetNamedItem(_Name);
            if (attr == null)
            {
                if (!_Optional)
                    CDralaviaDebug.LogInfo("XML node <" + _Node.Name + "> has no attribute " + _Name, CDralaviaLogType.IO);
                _Value = null;
                return false;
            }
            _Value = attr.Text;
            return true;
        }

        public static bool ParseInt(XmlNode _Node, string _Name, out int _Value)
        {
            string text;
            _Value = 0;
            return ParseString(_Node, _Name, out text) && Parsed(int.TryParse(text, out _Value), _Node, _Name, text);
        }

        public static bool ParseFloat(XmlNode _Node, string _Name, out float _Value)
        {
            string text;
            _Value = 0f;
            return ParseString(_Node, _Name, out text) && Parsed(float.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _Value), _Node, _Name, text);
        }

        public static bool ParseBool(XmlNode _Node, string _Name, out bool _Value)
        {
            string text;
            _Value = false;
            return ParseString(_Node, _Name, out text) && Parsed(bool.TryParse(text, out _Value), _Node, _Name, text);
        }

        public static bool ParseEnum<T>(XmlNode _Node, string _Name, out T _Value) where T : struct
        {
            string text;
            _Value = default(T);
            return ParseString(_Node, _Name, out text) && Parsed(Enum.TryParse(text, out _Value), _Node, _Name, text);
        }

        /// <summary>
        /// Loads an XML file through CDralaviaFileLoader (a path up to and including "Resources/"
        /// is cut off); a missing or malformed file throws.
        /// </summary>
        public static XmlDocument LoadXml(string _Path)
        {
            return CSingleton<CDralaviaFileLoader>.GetInstance().LoadXmlFile(_Path);
        }

        static bool Parsed(bool _Ok, XmlNode _Node, string _Name, string _Text)
        {
            if (!_Ok)
                CDralaviaDebug.LogWarning("XML node <" + _Node.Name + ">: attribute " + _Name + " has an invalid value \"" + _Text + "\"", CDralaviaLogType.IO);
            return _Ok;
        }
    }
}
