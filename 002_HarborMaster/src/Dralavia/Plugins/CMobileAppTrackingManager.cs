/*
 * Forwards app tracking calls to a plugin wrapper component when the manager is added. The wrapper
 * comes from a prefab loaded out of Resources. The manager also tells the wrapper to resume when
 * the app returns from pause. Calls go straight to mPlugin, so they rely on OnAddManager having
 * created it.
 */
using UnityEngine;

namespace Dralavia.Plugins
{
	public class CMobileAppTrackingManager : CDralaviaManagerBase
	{
		private static CMobileAppTrackingManager msInstance;
		private IMobileAppTrackingPluginWrapper mPlugin;
		/// <summary>
		/// Set by the first Track call, not by Init.
		/// </summary>
		public bool Initialized;
		
		#region MobileAppTrackingManager
		
		public static CMobileAppTrackingManager Instance
		{
			get { return CMobileAppTrackingManager.msInstance; }
		}
		
		#endregion
		
		#region DRALAVIA
		
		protected override void OnAddManager()
		{
			base.OnAddManager();
			
			CMobileAppTrackingManager.msInstance = this;
			this.mPlugin = this.CreatePlugin();

			this.mPlugin.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
		}
		
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			
			CMobileAppTrackingManager.msInstance = null;
		}
		
		public void Track(string _userId, bool _userExist)
		{
			this.mPlugin.Track(_userId, _userExist);
			this.Initialized = true;
		}
		
		public void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args)
		{
			this.mPlugin.TrackEvent(_event, _args);
		}
		
		protected override void OnApplicationPause(bool _PauseStatus)
		{
			base.OnApplicationPause(_PauseStatus);

			// A false pause status means the app is returning to the foreground.
			if (!_PauseStatus)
			{
				this.mPlugin.ResumeFromBackground();
			}
		}
		
		#endregion
		
		#region Standard
		
		private IMobileAppTrackingPluginWrapper CreatePlugin()
		{
			string prefabName = "MobileAppTrackingPluginWrapper";
			
			// Loads the wrapper prefab by name, instantiates it, takes the component implementing
			// the interface, and keeps the object alive across scene loads; each step reports
			// failure through an assert.
			GameObject prefab = (GameObject)Resources.Load(prefabName);
			
			CDralaviaDebug.Assert(prefab != null, "Prefab " + prefabName + " not found!");
			
			GameObject instance = (GameObject)Object.Instantiate(prefab);
			
			CDralaviaDebug.Assert(instance != null, "Prefab " + prefabName + " could not be instantiated!");
			
			IMobileAppTrackingPluginWrapper res = instance.GetComponent(typeof(IMobileAppTrackingPluginWrapper)) as IMobileAppTrackingPluginWrapper;
			
			CDralaviaDebug.Assert(res != null, "Cannot find IMobileAppTrackingPluginWrapper component on game object."); 
					
			Object.DontDestroyOnLoad(instance);
			
			return res; 
		}
		
		#endregion
	}
}
