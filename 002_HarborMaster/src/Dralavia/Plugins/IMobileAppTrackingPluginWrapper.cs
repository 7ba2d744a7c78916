/*
 * Abstracts an app tracking plugin: initialize with advertiser and conversion keys, track a user,
 * send level-up, payment or tutorial events with extra arguments, and resume from background.
 */
using System;

namespace Dralavia.Plugins
{
    public enum EMobileAppTrackingEvent
    {
        LevelUp,
        Payment,
        TutorialDone
    }

    public interface IMobileAppTrackingPluginWrapper
    {
        void Init(String _advertiserId, String _conversionKey);
        void Track(String _userId, Boolean _userExist);
        void TrackEvent(EMobileAppTrackingEvent _event, params Object[] _args);
        void ResumeFromBackground();
    }
}
