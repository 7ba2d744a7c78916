/*
 * Game service enums: session states from pre-sign-in through logout, with DISABLED at -1 below
 * them; a local or HTTP backend type; and error levels running from IGNORE to FATAL.
 */
using Dralavia;
using Dralavia.Plugins;
using Dralavia.Plugins.Alvario;


namespace HarborMaster
{
    public enum EGameServiceState : int
    {
        DISABLED = -1,
        PRE_SIGN_IN = 0,
        SIGNING_IN,
        PLAYING,
        VISITING,
        PREPARING_LOGGING_OUT,
        LOGGING_OUT,
    }
    
    public enum EGameServiceType : int
    {
        LOCAL = 0,
        HTTP
    }

    public enum EGameServiceErrorLevel : int
    {
        IGNORE = 0,
        RECOVERABLE,
        CRITICAL,
        NOTIFY_USER,
        RELOGIN,
        FATAL
    }
}
