// Stands in for the app-tracking plug-in component that the prefab "MobileAppTrackingPluginWrapper" carries (IMobileAppTrackingPluginWrapper).
// The tracking service can't be had here: every call is handed on to the project's own CDummyMobileAppTrackingPluginWrapper.
using Dralavia.Plugins;
using UnityEngine;

public class MobileAppTrackingPluginWrapper : MonoBehaviour, IMobileAppTrackingPluginWrapper
{
    private IMobileAppTrackingPluginWrapper m_Dummy = new CDummyMobileAppTrackingPluginWrapper();

    public void Init(string _advertiserId, string _conversionKey) { m_Dummy.Init(_advertiserId, _conversionKey); }
    public void Track(string _userId, bool _userExist) { m_Dummy.Track(_userId, _userExist); }
    public void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args) { m_Dummy.TrackEvent(_event, _args); }
    public void ResumeFromBackground() { m_Dummy.ResumeFromBackground(); }
}
