/*
 * Scales an object's width and depth with the current audio level. Each frame it reads
 * SoundManager's RMS, smooths it against the last frame's value (attackDamp when the value rises,
 * decayDamp when it falls), and maps the result onto the outputScaleMin to outputScaleMax range.
 * The height is left unchanged.
 */
using UnityEngine;

namespace Cysano
{
public class ObjectRhythmScale : MonoBehaviour
{
    [SerializeField] MeshRenderer meshRenderer;

    // Decay and attack variables.
    [Tooltip("The amount of dampening used when the new scale is higher than the bar's existing scale.")]
    [Range(0f,1f)]public float attackDamp = 0.75f;

	[Tooltip("The amount of dampening used when the new scale is lower than the bar's existing scale.")]
    [Range(0f,1f)]public float decayDamp = 0.25f;

    // Bar Scale
    [Tooltip("The scale used when output volume is lowest (0).")]
    public float outputScaleMin = 1f;

    [Tooltip("The scale used when output volume is highest (1).")]
    public float outputScaleMax = 1.5f;

    private float newValue;
    /// <summary>
    /// Smoothed level from the previous frame, carried between Updates so rises and falls ease in.
    /// </summary>
    private float oldScale;
    private Vector2 originalScale;

    private void Awake()
    {
        meshRenderer.sortingOrder = 1;
        // Stores x and z, so originalScale.y holds the authored z scale.
        this.originalScale = new Vector2(this.transform.localScale.x, this.transform.localScale.z);
    }

    private void Update()
    {
        newValue = SoundManager.instance.GetRMS() * SoundManager.instance.VisualModifier/5;
        float newScale;
        // With oldScale 0.2 and newValue 0.6, attack gives 0.2 + 0.75 * 0.4 = 0.5; a drop back to
        // 0.2 with decay gives 0.5 - 0.25 * 0.3 = 0.425.
        if (newValue > oldScale)
		{
			newScale = Mathf.Lerp(this.oldScale, newValue, attackDamp);
		}else {
			newScale = Mathf.Lerp(this.oldScale, newValue, decayDamp);
		}

        // Mathf.Lerp clamps its t, so levels above 1 still stop at outputScaleMax.
        float barScale = Mathf.Lerp(this.outputScaleMin, this.outputScaleMax, newScale);

        // barScale multiplies the authored x/z. With the defaults the object is 1 to 1.5 times
        // its authored width, e.g. t 0.5 gives 1.25 times.
        this.transform.localScale = new Vector3(this.originalScale.x * barScale, this.transform.localScale.y, this.originalScale.y * barScale);

        this.oldScale = newScale;
    }
}
}
