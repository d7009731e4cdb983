/*
 * Trigger that marks a passing "Ball" as a near miss, raising its later Score reward.
 */
using UnityEngine;

namespace Cysano
{
    public class BonusCollider : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            if(other.tag == "Ball")
            {
                other.GetComponent<BallScript>().NearMiss = true;
            }
        }
    }
}
