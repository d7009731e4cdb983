/*
 * Deactivates its object once _time seconds have passed; the countdown restarts on each enable, so
 * pooled effects hide themselves.
 */
using UnityEngine;

namespace Cysano
{
    public class DeactivateTime : MonoBehaviour
    {
        [SerializeField] float _time = 0.5f;

        public float currentTime;

        private void OnEnable() 
        {
            currentTime = _time;
        }

        void Update()
        {
            currentTime -= Time.deltaTime;
            if(currentTime <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
