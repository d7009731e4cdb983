/*
 * Tints an obstacle by enabling its material's emission and setting it to 70% of the given colour.
 */
using DG.Tweening;
using UnityEngine;

public class ObstacleScript : MonoBehaviour
{
    [SerializeField]private MeshRenderer _meshRenderer;
    
    public void SetColor(Color value)
    {
        _meshRenderer.material.EnableKeyword("_EMISSION");
        _meshRenderer.material.SetColor("_EmissionColor", value*.7f);
    }
}
