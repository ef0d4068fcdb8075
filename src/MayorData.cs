/*
 * Inspector-editable definition of one mayor: the name, portrait and decree text for the UI, the
 * rule's length in seconds, and the decree effects applied during it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MayorData", menuName = "CityBuilder/Mayor Data")]
public class MayorData : ScriptableObject
{
    [Header("Mayor")]
    public string mayorName;
    public Sprite portrait;

    [TextArea(2, 5)]
    public string decreeTitle;

    [TextArea(4, 10)]
    public string decreeText;

    [Header("Rule")]
    public float ruleDurationSeconds = 60f;

    [Header("Effects")]
    public List<DecreeEffect> effects = new List<DecreeEffect>();
}
