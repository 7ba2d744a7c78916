/*
 * Keeps runtime statistics as string values, with numeric overloads funnelled into the string
 * setter. Subscribers are notified through OnDataChanged on each SetValue. Serialize and
 * DeSerialize copy to and from CSerializedStatisticsData.
 */
using System;
using System.Collections.Generic;


namespace HarborMaster
{
	public class CStatisticsData
	{
		Dictionary<string, string> m_Values = new Dictionary<string, string>();

		public static string KEY_CUR_MAIN_QUEST_IDX = "mqi";
		public static string KEY_CUR_MAIN_QUEST_NAME = "mqn";

        public CDralaviaGenericDelegate<System.Action> OnDataChanged;

        /// <summary>
        /// Swaps in a new dictionary without firing OnDataChanged.
        /// </summary>
        public void Clear()
		{
			m_Values = new Dictionary<string, string>();
		}

		public void SetValue(string _key, int _value)
		{
			SetValue(_key, _value.ToString());
		}

		/// <summary>
		/// float.ToString() uses the current culture, so the decimal separator depends on the
		/// locale.
		/// </summary>
		public void SetValue(string _key, float _value)
		{
			SetValue(_key, _value.ToString());
		}

		public void SetValue(string _key, string _value)
		{
			m_Values[_key] = _value;

            // Listeners fire only when the delegate exists and reports Valid. They fire on every
            // write, even when the value is unchanged.
            if (OnDataChanged != null && OnDataChanged.Valid)
            {
                OnDataChanged.Invoke();
            }
        }

		public void DeSerialize(CSerializedStatisticsData _serialData)
		{
			// Clearing first makes the serialized data a full replacement. No change notification
			// is raised.
			Clear();
			foreach (var key in _serialData.data.Keys)
			{
				m_Values[key] = _serialData.data[key];
			}
		}

		public CSerializedStatisticsData Serialize()
		{
			CSerializedStatisticsData rSerial = new CSerializedStatisticsData();
			foreach (var key in m_Values.Keys)
			{
				rSerial.data[key] = m_Values[key];
			}
			return rSerial;
		}
	}
}
