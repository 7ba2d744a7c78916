/// <summary>
/// Outcome of a construction check; zero means success and each other value names a blocking
/// reason.
/// </summary>
public enum CanConstructResult
{
    Success = 0,
    LevelTooLow,
    FriendshipLevelTooLow,
    NotEnoughResources,
    NotEnoughEnergy,
    MissingRequiredBuilding,
    NotAvailable
}
