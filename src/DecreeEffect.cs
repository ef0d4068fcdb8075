using UnityEngine;

/// <summary>
/// Base for decree effects stored as assets. Apply and Remove are called in pairs by MayorSystem
/// around each ruler's term.
/// </summary>
public abstract class DecreeEffect : ScriptableObject
{
    /// <summary>
    /// Called when the mayor starts ruling.
    /// </summary>
    public abstract void Apply(GameSystemsContext context);

    /// <summary>
    /// Called when the ruling ends or is replaced.
    /// Instant effects may keep this empty.
    /// </summary>
    public abstract void Remove(GameSystemsContext context);
}
