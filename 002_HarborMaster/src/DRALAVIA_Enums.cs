/// <summary>
/// Shared enums for display kinds, news frequency, and HUD message behaviour and type.
/// </summary>
public enum EDisplayType
{
    None,
    Resource,
    Entity
}

internal enum ENewsFrequency
{
    Once,
    Weekly,
    Daily,
    Hourly
}

public enum MessageHUDBehaviour
{
    QUEUED = 1,
    ERROR = 2
}

public enum MessageHUDType
{
    MESSAGE = 1,
    ACHIEVEMENT = 2
}
