/*
 * Runs a timed build sequence for a placed building. StartConstruction hides the building's own
 * renderers and shows stage prefabs as time passes. On completion it restores the renderers, marks
 * the BuildingInstance complete and notifies the BuildingSystem. Update advances a timer each
 * frame and maps the elapsed fraction to a stage index, so each stage gets an equal share of the
 * time. A looping 3D sound plays during the build when the data supplies a clip, and a zero or
 * negative build time skips straight to completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingConstructionController : MonoBehaviour
{
    private BuildingInstance buildingInstance;
    private BuildingData data;
    private BuildingSystem owner;

    /// <summary>
    /// All renderers under this object, inactive children included, captured before any stage
    /// appears so they can be hidden and later shown again.
    /// </summary>
    private readonly List<Renderer> finalRenderers = new List<Renderer>();
    private GameObject currentStageObject;
    /// <summary>
    /// -1 means no stage has been shown yet, so the first ShowStage(0) is not skipped as a repeat.
    /// </summary>
    private int currentStageIndex = -1;
    private float timer;
    private bool isConstructing;

    private AudioSource audioSource;

    public void StartConstruction(BuildingInstance building, BuildingData buildingData, BuildingSystem buildingSystem)
    {
        buildingInstance = building;
        data = buildingData;
        owner = buildingSystem;

        CacheFinalRenderers();
        SetFinalRenderersVisible(false);
        SetupAudio();

        // Null data counts as zero time, so the building completes at once without showing a stage
        // or playing the sound.
        if ((data != null ? data.constructionTime : 0f) <= 0f)
        {
            CompleteConstruction();
            return;
        }

        timer = 0f;
        isConstructing = true;
        ShowStage(0);
        PlayConstructionSound();
    }

    private void Update()
    {
        if (!isConstructing || data == null)
        {
            return;
        }

        timer += Time.deltaTime;
        // The 0.01 floor keeps the divisor positive, and the clamp makes an overshooting timer
        // read as 1.
        float total = Mathf.Max(0.01f, data.constructionTime);
        float progress = Mathf.Clamp01(timer / total);

        UpdateStageByProgress(progress);

        if (progress >= 1f)
        {
            CompleteConstruction();
        }
    }

    private void OnDestroy()
    {
        // The stage object is not parented, so it is removed with the building here.
        if (currentStageObject != null)
        {
            Destroy(currentStageObject);
        }
    }

    private void CacheFinalRenderers()
    {
        finalRenderers.Clear();
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            finalRenderers.Add(r);
        }
    }

    private void SetFinalRenderersVisible(bool visible)
    {
        foreach (Renderer r in finalRenderers)
        {
            if (r != null)
            {
                r.enabled = visible;
            }
        }
    }

    private void UpdateStageByProgress(float progress)
    {
        if (data.constructionStagePrefabs == null || data.constructionStagePrefabs.Count == 0)
        {
            return;
        }

        int stageCount = data.constructionStagePrefabs.Count;
        // With 3 stages, progress 0.5 gives floor(1.5) = 1, and progress 1 gives 3, which is
        // clamped to the last index 2.
        int stageIndex = Mathf.Clamp(Mathf.FloorToInt(progress * stageCount), 0, stageCount - 1);

        ShowStage(stageIndex);
    }

    private void ShowStage(int stageIndex)
    {
        if (data == null || data.constructionStagePrefabs == null || data.constructionStagePrefabs.Count == 0)
        {
            return;
        }

        // This runs every frame, so repeats return here instead of rebuilding the same stage.
        if (stageIndex == currentStageIndex)
        {
            return;
        }

        // The index is recorded before the null-prefab check, so a missing prefab leaves no stage
        // visible until the index changes.
        currentStageIndex = stageIndex;

        if (currentStageObject != null)
        {
            Destroy(currentStageObject);
        }

        GameObject stagePrefab = data.constructionStagePrefabs[stageIndex];
        if (stagePrefab == null)
        {
            return;
        }

        // The stage is created at the building's position and rotation but not as a child, and
        // keeps the prefab's own scale.
        currentStageObject = Instantiate(stagePrefab, transform.position, transform.rotation);
        currentStageObject.transform.localScale = stagePrefab.transform.localScale;
    }

    private void CompleteConstruction()
    {
        // A second call returns here once construction has stopped and the building reports
        // complete. The instant path from StartConstruction passes this check because the building
        // is still under construction then.
        if (!isConstructing && buildingInstance != null && buildingInstance.IsConstructionComplete)
        {
            return;
        }

        isConstructing = false;

        if (currentStageObject != null)
        {
            Destroy(currentStageObject);
            currentStageObject = null;
        }

        StopConstructionSound();
        SetFinalRenderersVisible(true);

        if (buildingInstance != null)
        {
            // The building must be Active before its visuals are re-applied.
            buildingInstance.MarkConstructionComplete();
            buildingInstance.RefreshRendererCache();
        }

        if (owner != null && buildingInstance != null)
        {
            owner.NotifyBuildingConstructionCompleted(buildingInstance);
        }
    }

    private void SetupAudio()
    {
        if (data == null || data.constructionSound == null)
        {
            return;
        }

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            // The AudioSource is added only when a clip exists, and loops until
            // StopConstructionSound.
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        audioSource.clip = data.constructionSound;
        audioSource.loop = true;
        audioSource.playOnAwake = false;
        audioSource.volume = data.constructionSoundVolume;
        audioSource.spatialBlend = 1f;
    }

    private void PlayConstructionSound()
    {
        if (audioSource != null && audioSource.clip != null)
        {
            audioSource.Play();
        }
    }

    private void StopConstructionSound()
    {
        if (audioSource != null && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }
}
