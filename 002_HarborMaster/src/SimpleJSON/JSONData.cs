// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
using System.Globalization;

namespace SimpleJSON
{
    /// <summary>
    /// A leaf value. A string is written quoted; a number, true, false or null is kept as its text
    /// and written unquoted, so Value reads "12", "true" or "null" for them.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string m_Data;

        private bool m_IsString;

        public JSONData(string aData)
        {
            m_Data = aData;
            m_IsString = aData != null;
        }

        public JSONData(int aData)
        {
            AsInt = aData;
        }

        public JSONData(float aData)
        {
            AsFloat = aData;
        }

        public JSONData(double aData)
        {
            AsDouble = aData;
        }

        public JSONData(bool aData)
        {
            AsBool = aData;
        }

        internal JSONData(string aToken, bool aIsString)
        {
            m_Data = aToken;
            m_IsString = aIsString;
        }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value;
                m_IsString = value != null;
            }
        }

        public override int AsInt
        {
            set { SetToken(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public override float AsFloat
        {
            set { SetToken(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public override double AsDouble
        {
            set { SetToken(value.ToString(CultureInfo.InvariantCulture)); }
        }

        public override bool AsBool
        {
            set { SetToken(value ? "true" : "false"); }
        }

        private void SetToken(string aToken)
        {
            m_Data = aToken;
            m_IsString = false;
        }

        public override string ToString()
        {
            if (m_IsString)
            {
                return Quote(m_Data);
            }
            return m_Data ?? "null";
        }

        public override string ToString(string aPrefix)
        {
            return ToString();
        }
    }
}
