/*
 * Holds a placed building's runtime state: its data, grid placement, lifecycle, a status reason
 * broadcast through OnStatusChanged, and whether it is operational. Initialize runs first; it
 * records the placement, caches renderers with their base colors and starts the building under
 * construction. The lifecycle methods move between states and recolor the cached renderers. Active
 * buildings are dimmed when not operational, while damaged and destroyed ones get a flat tint. The
 * stored base colors let a repaired building regain its look.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingInstance : MonoBehaviour
{
    public BuildingData Data { get; private set; }
    public GridCoord Origin { get; private set; }
    public FootprintRotation Rotation { get; private set; }
    public BuildingLifecycleState LifecycleState { get; private set; }
    public BuildingStatusReason StatusReason { get; private set; }
    public bool IsOperational { get; private set; }
    public bool IsConstructionComplete => LifecycleState == BuildingLifecycleState.Active ||
                                          LifecycleState == BuildingLifecycleState.Damaged ||
                                          LifecycleState == BuildingLifecycleState.Destroyed;

    public bool IsActive => LifecycleState == BuildingLifecycleState.Active;
    public bool IsDamaged => LifecycleState == BuildingLifecycleState.Damaged;
    public bool IsDestroyed => LifecycleState == BuildingLifecycleState.Destroyed;

    public IReadOnlyList<GridCoord> OccupiedCoords => occupiedCoords;

    private List<GridCoord> occupiedCoords = new List<GridCoord>();
    private readonly List<Renderer> cachedRenderers = new List<Renderer>();
    /// <summary>
    /// Parallel to cachedRenderers: index i holds renderer i's color at caching time, or white when
    /// it has no _Color.
    /// </summary>
    private readonly List<Color> baseColors = new List<Color>();
    public event Action<BuildingStatusReason> OnStatusChanged;

    public void Initialize(BuildingData data, GridCoord origin, FootprintRotation rotation, List<GridCoord> occupiedCells)
    {
        Data = data;
        Origin = origin;
        Rotation = rotation;
        // The list is copied, so later changes to the caller's list do not alter the occupied
        // cells.
        occupiedCoords = new List<GridCoord>(occupiedCells);
        LifecycleState = BuildingLifecycleState.UnderConstruction;
        // Resetting to None first means the following SetStatus sees a change and raises
        // OnStatusChanged with UnderConstruction.
        StatusReason = BuildingStatusReason.None;
        SetStatus(BuildingStatusReason.UnderConstruction);
        CacheRenderers();
        // Under construction this forces IsOperational to false, and no tint is applied because
        // the building is not Active.
        SetOperational(false);
    }

    public void BeginConstruction(BuildingSystem owner)
    {
        BuildingConstructionController construction = GetComponent<BuildingConstructionController>();
        if (construction == null)
        {
            construction = gameObject.AddComponent<BuildingConstructionController>();
        }

        construction.StartConstruction(this, Data, owner);
    }

    public void MarkConstructionComplete()
    {
        if (LifecycleState == BuildingLifecycleState.Destroyed)
        {
            return;
        }

        // IsOperational stays false here, so the building shows dimmed once visuals are
        // re-applied, until SetOperational(true) is called.
        LifecycleState = BuildingLifecycleState.Active;
        SetStatus(BuildingStatusReason.None);
    }

    public void SetStatus(BuildingStatusReason status)
    {
        // Listeners are notified only on an actual change.
        if (StatusReason == status)
        {
            return;
        }

        StatusReason = status;
        OnStatusChanged?.Invoke(StatusReason);
    }

    public void SetDamaged()
    {
        if (LifecycleState == BuildingLifecycleState.Destroyed)
        {
            return;
        }

        LifecycleState = BuildingLifecycleState.Damaged;
        SetStatus(BuildingStatusReason.Damaged);
        SetOperational(false);
        ApplyLifecycleVisual();
    }

    public void Repair()
    {
        // Only damaged buildings can be repaired. IsOperational stays false from SetDamaged, so
        // the restored look is the dimmed one until SetOperational(true) is called.
        if (LifecycleState != BuildingLifecycleState.Damaged)
        {
            return;
        }

        LifecycleState = BuildingLifecycleState.Active;
        SetStatus(BuildingStatusReason.None);
        ApplyLifecycleVisual();
    }

    public void SetDestroyedState()
    {
        // This applies from any state, including under construction.
        LifecycleState = BuildingLifecycleState.Destroyed;
        SetStatus(BuildingStatusReason.Destroyed);
        SetOperational(false);
        ApplyLifecycleVisual();
    }

    public void SetOperational(bool isOperational)
    {
        // The request is ignored unless the building is complete and neither damaged nor
        // destroyed.
        if (!IsConstructionComplete || IsDamaged || IsDestroyed)
        {
            IsOperational = false;
        }
        else
        {
            IsOperational = isOperational;
        }

        ApplyOperationalVisual();
    }

    private void CacheRenderers()
    {
        cachedRenderers.Clear();
        baseColors.Clear();

        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            cachedRenderers.Add(r);

            // Reading r.material gives the renderer its own material instance, so later color
            // changes affect only this building.
            if (r.material.HasProperty("_Color"))
            {
                baseColors.Add(r.material.color);
            }
            else
            {
                baseColors.Add(Color.white);
            }
        }
    }

    public void RefreshRendererCache()
    {
        // Base colors are re-read from the current materials, so any tint present now becomes the
        // new base. At the end of construction no tint has been applied yet.
        CacheRenderers();
        ApplyOperationalVisual();
        ApplyLifecycleVisual();
    }

    private void ApplyOperationalVisual()
    {
        // Stage visuals own the look during construction and the lifecycle tint owns it once
        // damaged or destroyed, so only an active building is tinted here.
        if (LifecycleState != BuildingLifecycleState.Active)
        {
            return;
        }

        for (int i = 0; i < cachedRenderers.Count; i++)
        {
            Renderer r = cachedRenderers[i];
            if (r == null || !r.material.HasProperty("_Color"))
            {
                continue;
            }

            Color baseColor = baseColors[i];

            // For example, base color (1, 0.8, 0.6) becomes (0.45, 0.36, 0.27) when not
            // operational, and alpha is kept.
            float brightness = IsOperational ? 1f : 0.45f;

            Color newColor = new Color(
                baseColor.r * brightness,
                baseColor.g * brightness,
                baseColor.b * brightness,
                baseColor.a
            );

            r.material.color = newColor;
        }
    }

    private void ApplyLifecycleVisual()
    {
        if (LifecycleState == BuildingLifecycleState.Damaged)
        {
            // The flat tints replace the colors outright, while baseColors keeps the originals for
            // Repair.
            TintRenderers(new Color(0.55f, 0.45f, 0.35f, 1f));
        }
        else if (LifecycleState == BuildingLifecycleState.Destroyed)
        {
            TintRenderers(new Color(0.2f, 0.2f, 0.2f, 1f));
        }
        else
        {
            ApplyOperationalVisual();
        }
    }

    private void TintRenderers(Color color)
    {
        foreach (Renderer r in cachedRenderers)
        {
            if (r != null && r.material.HasProperty("_Color"))
            {
                r.material.color = color;
            }
        }
    }
}
