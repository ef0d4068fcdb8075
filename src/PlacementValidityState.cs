/// <summary>
/// Result of a placement check: allowed, or one reason it is refused.
/// </summary>
public enum PlacementValidityState
{
    Valid,
    Blocked,
    NoMoney,
    UniqueAlreadyExists,
    MissingResourceNode
}
