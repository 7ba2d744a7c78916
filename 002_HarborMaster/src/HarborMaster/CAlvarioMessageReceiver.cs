/*
 * Receives string messages on a Unity GameObject. It parses the ReceiveParams argument as JSON and
 * forwards it, or a logout request, to the assigned web interface manager.
 */
using UnityEngine;
using SimpleJSON;

namespace HarborMaster 
{
	public class CAlvarioMessageReceiver : MonoBehaviour
	{
		[HideInInspector]
		public CExternalInterfaceManagerWeb manager;
		
		public void ReceiveParams(string arg)
		{
			Debug.Log("CAlvarioMessageReceiver: ReceiveParams: " + arg);
			JSONNode srvSendJson = JSON.Parse(arg);
			
			manager.OnParamsReceived(srvSendJson);
		}


		public void BeginLogout(string arg)
		{
			manager.ShowLogoutDialog();
		}
	}
}
