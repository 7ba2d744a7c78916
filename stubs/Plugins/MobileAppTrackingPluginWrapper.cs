// Stands in for the app-tracking plug-in component that the prefab "MobileAppTrackingPluginWrapper" carries (IMobileAppTrackingPluginWrapper).
// The tracking service can't be had here: every call is handed on to the project's own CDummyMobileAppTrackingPluginWrapper,
// and the calls made are kept in order (Calls: "Init", "Track", or the event name), as the service would have received them.
using System.Collections.Generic;
using Dralavia.Plugins;
using UnityEngine;

public class MobileAppTrackingPluginWrapper : MonoBehaviour, IMobileAppTrackingPluginWrapper
{
    private IMobileAppTrackingPluginWrapper m_Dummy = new CDummyMobileAppTrackingPluginWrapper();
    public readonly List<object[]> Calls = new List<object[]>();

    public void Init(string _advertiserId, string _conversionKey) { Calls.Add(new object[] { "Init", _advertiserId }); m_Dummy.Init(_advertiserId, _conversionKey); }
    public void Track(string _userId, bool _userExist) { Calls.Add(new object[] { "Track", _userId, _userExist }); m_Dummy.Track(_userId, _userExist); }
    public void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args) { Calls.Add(new object[] { _event.ToString(), _args }); m_Dummy.TrackEvent(_event, _args); }
    public void ResumeFromBackground() { m_Dummy.ResumeFromBackground(); }
}
