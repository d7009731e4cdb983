/*
 * Drives a thrown ball. It is launched by an impulse, and on each collision it spawns a hit effect
 * and then scores or fails the level based on the tag of what it hit, deactivating itself on every
 * tagged hit. Hits on "Score", "Diamond" and "Chest" play a pitched sound, add to the GUI score,
 * lower the parent ShapeHolder and add one to PlayerScript.BallScore. An "Obstacle" hit stops
 * shooting and reports the level as failed. NearMiss is set from outside before impact and raises
 * the Score reward, and OnEnable resets the flag and physics so a reused ball starts still.
 */
using Common;
using MoreMountains.NiceVibrations;
using UnityEngine;

namespace Cysano
{
    public class BallScript : MonoBehaviour
    {
        [SerializeField] float throwForce;
        [SerializeField] GameObject hitEffect;

        float pitch;
        bool nearMiss;
        public bool NearMiss { get => nearMiss; set => nearMiss = value; }

        private void OnEnable()
        {
            // Cleared on every enable so that a near miss from an earlier throw does not carry
            // over to a reused ball.
            nearMiss = false;
            if(rb != null)
            {
                // Rotation is frozen and gravity and velocity are cleared, so a reactivated ball
                // waits in place until ShootBall applies force.
                rb.constraints = RigidbodyConstraints.FreezeRotation;
                rb.useGravity = false;
                rb.velocity = Vector3.zero;
            }
        }

        Rigidbody rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
        }

        Vector3 direction;
        public void ShootBall(Vector3 direction, float _pitch)
        {
            // The pitch is kept so that the hit sound for this throw plays at it.
            pitch = _pitch;
            // Impulse mode applies throwForce at once, and the vector's length scales it, so a
            // non-unit direction changes the launch speed.
            rb.AddForce(direction * throwForce, ForceMode.Impulse);
        }

        private void OnCollisionEnter(Collision other)
        {
            SpawnHitEffect();
            // Once the level has failed, any further hit only shows the effect and hides the ball,
            // with no score.
            if(GameDetails.instance.levelFailed)
            {
                SpawnHitEffect();
                this.gameObject.SetActive(false);
                return;
            }

            if(other.collider.tag == "Score")
            {
                SoundManager.instance.PlayPlayerFX("Score", pitch);
                if(GameDetails.instance.isVibrationOn)                
                    MMVibrationManager.Haptic(HapticTypes.LightImpact);

                if(nearMiss)
                {
                    // A near miss pays tenfold: at playerLevel 2 the reward is (2+1)*10 = 30
                    // instead of 3.
                    GUIManager.instance.ScoreUpdate((GameDetails.instance.playerLevel + 1) * 10, true);
                }
                else
                {
                    GUIManager.instance.ScoreUpdate(GameDetails.instance.playerLevel + 1);
                }

                // Disabling the collider stops repeat hits on this target, and clearing its parent
                // lets its animation play apart from the holder as it moves.
                other.collider.GetComponentInParent<ShapeHolder>().MoveDown(true);
                other.collider.enabled = false;
                other.transform.SetParent(null);
                other.collider.GetComponent<TargetScript>().AnimateTarget();
                PlayerScript.instance.BallScore += 1;
                this.gameObject.SetActive(false);
            }
            else if(other.collider.tag == "Diamond")
            {
                if(GameDetails.instance.isVibrationOn)                
                    MMVibrationManager.Haptic(HapticTypes.LightImpact);
                // A diamond hit gives a flat 1 point plus one diamond, while Score and Chest
                // rewards grow with the level.
                GUIManager.instance.UpdateDiamond(1);
                SoundManager.instance.PlayPlayerFX("Diamond", pitch);                
                GUIManager.instance.ScoreUpdate(1);
                other.collider.GetComponentInParent<ShapeHolder>().MoveDown(false);
                other.collider.enabled = false;
                other.transform.SetParent(null);
                DiamondFX(other.transform.position, other.gameObject);

                PlayerScript.instance.BallScore += 1;
                this.gameObject.SetActive(false);
            }
            else if(other.collider.tag == "Chest")
            {
                if(GameDetails.instance.isVibrationOn)                
                    MMVibrationManager.Haptic(HapticTypes.LightImpact);

                SoundManager.instance.PlayPlayerFX("Chest", pitch);
                GUIManager.instance.ScoreUpdate(GameDetails.instance.playerLevel + 1);
                other.collider.GetComponentInParent<ShapeHolder>().MoveDown(false);
                other.collider.GetComponent<ChestScript>().SpawnChestFX();
                // The chest only opens when the level is already marked complete; otherwise it
                // just shows its effect.
                if(GameDetails.instance.levelCompleted)
                {
                    Debug.Log("Level Completed");
                    other.collider.GetComponent<ChestScript>().ChestOpen();
                }
                PlayerScript.instance.BallScore += 1;
                this.gameObject.SetActive(false);
            }
            else if(other.collider.tag == "Obstacle")
            {
                GUIManager.instance.ObstacleOfFailure = other.collider.name;
                // CanShoot is cleared and levelFailed is set before LevelStatus, so any ball still
                // in flight hits the early return above.
                FindObjectOfType<PlayerScript>().CanShoot = false;
                if(GameDetails.instance.isVibrationOn)   
                    FindObjectOfType<PlayerScript>().CameraShake();

                SoundManager.instance.PlayPlayerFX("Death", 1);
                GameDetails.instance.levelFailed = true;
                GUIManager.instance.LevelStatus(false);
                this.gameObject.SetActive(false);
            }
        }

        private void DiamondFX(Vector3 pos, GameObject diamond)
        {
            GameObject diamondFx = ObjectPooling.instance.GetPooledObject("DiamondFX");
            // The effect appears half a unit above the diamond's position.
            diamondFx.transform.position = pos + new Vector3(0, 0.5f, 0);
            diamondFx.transform.rotation = Quaternion.identity;
            diamondFx.SetActive(true);
            diamond.GetComponent<TargetScript>().AnimateTarget();
        }

        private void SpawnHitEffect()
        {
            GameObject hit = ObjectPooling.instance.GetPooledObject("HitEffect");
            hit.transform.position = transform.position;
            hit.transform.rotation = Quaternion.identity;
            hit.SetActive(true);
        }
    }
}

namespace Common
{
}
