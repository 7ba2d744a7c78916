using System;
using SimpleJSON;


namespace HarborMaster
{
    /// <summary>
    /// format of httpservice data aspects
    /// </summary>
    public class CKeepAliveData
    {
        /// <summary>
        /// -1 means the server sent no time.
        /// </summary>
        public Int32 serverTime = -1;

        public CSerializedEntityList<CSerializedShipTransferMessage> shipTransferMessages = new CSerializedEntityList<CSerializedShipTransferMessage>();

    }
}
