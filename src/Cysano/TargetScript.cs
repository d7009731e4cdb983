using DG.Tweening;
using UnityEngine;

namespace Cysano
{
    /// <summary>
    /// One piece of the stack, or a diamond.
    /// </summary>
    public class TargetScript : MonoBehaviour
    {
        [SerializeField] MeshRenderer meshRenderer;

        public MeshRenderer _MeshRenderer { get => meshRenderer; }

        // The hit piece jumps up and shrinks away, then goes back to the pool ready to be hit again.
        public void AnimateTarget()
        {
            transform.DOMoveY(transform.position.y + 1f, 0.3f);
            transform.DOScale(Vector3.zero, 0.3f).OnComplete(() =>
            {
                GetComponent<Collider>().enabled = true;
                transform.SetParent(ObjectPooling.instance.transform);
                gameObject.SetActive(false);
            });
        }
    }
}
