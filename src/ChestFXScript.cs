/*
 * Pooled effect that tints its material, fades it to half alpha and grows one unit per axis over
 * 0.2 seconds, then goes back under the pool object and hides.
 */
using UnityEngine;
using DG.Tweening;

public class ChestFXScript : MonoBehaviour
{
    [SerializeField] MeshRenderer _meshRenderer;
    
    public void AnimateTarget(Color value)
    {
        _meshRenderer.material.color = value;
        _meshRenderer.material.DOFade(0.5f, 0.2f);
        transform.DOScale(transform.localScale + new Vector3(1,1,1), 0.2f).OnComplete(() => OnDeactivate());
    }

    private void OnDeactivate()
    {
        transform.SetParent(ObjectPooling.instance.transform);
        gameObject.SetActive(false);
    }
}
