/*
 * Chest target that glows in its stage colour, shows an effect when struck and, on the winning
 * hit, plays an opening sequence. ChestOpen stops the holder's rotation, lifts the chest, and lets
 * Update spin it until its tracked angle reaches maxAngle, then drops it after
 * rotationElement.Duration. When the drop completes, the open animation starts and a coroutine
 * bursts ten physics diamonds, three celebration effects and a star effect, adds seven diamonds,
 * and reports the level won a second later. SetColor's colour and stage angle feed the effect and
 * the spin.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace Cysano
{
    public class ChestScript : MonoBehaviour
    {
        [SerializeField] MeshRenderer[] _meshRenderers;        
        [SerializeField] SpriteRenderer[] fxSprites;
        [SerializeField] Animator animator;
        [SerializeField] RotationElement rotationElement;
        
		float angle;
        float maxAngle;
        float angleTracker;
        float stageAngle;
        float angleDiff; //angle diff of parent

        bool canRotate;
        Vector3 lastPos;
        int k;

        Color chestCol;

        Vector3 fxPos;

        public void SetColor(Color value, float _stageAngle)
        {
            stageAngle = _stageAngle;
            chestCol = value;
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                // Emission is enabled on each material instance and set to the colour brightened
                // 1.5 times, so the chest glows.
                _meshRenderers[i].material.EnableKeyword("_EMISSION");
                _meshRenderers[i].material.SetColor("_EmissionColor", value * 1.5f);
            }
            
            for (int i = 0; i < fxSprites.Length; i++)
            {
                fxSprites[i].color = value;
            }
        }

        public void SpawnChestFX()
        {
            // The effect sits at a fixed height of 1.1 over the chest and is parented to it so it
            // follows the chest; it is scaled to 1.6 after activation.
            Vector3 pos = new Vector3(transform.position.x, 1.1f, transform.position.z);
            
            GameObject chestfx = ObjectPooling.instance.GetPooledObject("ChestFX"); //chest fx
            chestfx.transform.position = pos;
            chestfx.transform.rotation = transform.rotation;
            chestfx.transform.SetParent(transform);
            chestfx.SetActive(true);
            chestfx.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            chestfx.GetComponent<ChestFXScript>().AnimateTarget(chestCol);
        }

        private void Update()
        {
            if(canRotate)
            {
                // Spins each frame until angleTracker reaches maxAngle, then clears canRotate so
                // Update stops rotating.
                if(angleTracker < maxAngle)
                {
                    Rotate();
                }
                else if(angleTracker >= maxAngle)
                {
                    canRotate = false;
                }
            }
        }

        private void Rotate()
        {
            // Each frame reads the current y angle, turns it back by speed * deltaTime and adds
            // the same amount to angleTracker, so the tracker counts degrees turned from its
            // start.
            angle = transform.localRotation.eulerAngles.y;
            angle -= (rotationElement.Speed * Time.deltaTime);
            angleTracker += (rotationElement.Speed * Time.deltaTime);
            transform.localRotation = Quaternion.Euler(new Vector3(0, angle, 0));
        }

        [SerializeField] float explosionForce = 50f;
        [SerializeField] float explosionRadius = 4f;
        [SerializeField] float explosionUpward = 0.4f;
        [SerializeField] Transform diamondSpawnPos;

        public void ChestOpen()
        {
            transform.GetComponentInParent<ShapeHolder>().StartRotating = false;
            // If the chest's local y is 30, stageAngle is 90 and the parent is at 0, then maxAngle
            // is 1440 + 90 = 1530 and the chest spins 1500 degrees.
            angleTracker = transform.localRotation.eulerAngles.y;
            angleDiff = stageAngle + transform.parent.localEulerAngles.y;

            maxAngle = 1440 + angleDiff;
            // The collider is turned off so no more ball hits register during the opening.
            GetComponent<Collider>().enabled = false;
            lastPos = transform.localPosition;
            // The rise takes 0.25 seconds and then enables spinning; the drop back to lastPos
            // waits rotationElement.Duration from this call, not from the end of the spin.
            transform.DOLocalMoveY(transform.localPosition.y + 1.5f, 0.25f).SetEase(Ease.OutQuad).OnComplete(() => 
            {
                canRotate = true;                
            });

            transform.DOLocalMoveY(lastPos.y, 0.1f).SetDelay(rotationElement.Duration).SetEase(Ease.InCubic).OnComplete(() =>
            {
                CompleteAnimation();                
            });            
        }

        private void CompleteAnimation()
        {
            // The "Open" bool drives the animator, and Spawn waits 0.4 seconds before the burst.
            animator.SetBool("Open", true);
            StartCoroutine(Spawn());
        }

        IEnumerator Spawn()
        {
            yield return new WaitForSeconds(0.4f);

            for (int i = 0; i < 10; i++) //spawns GLASS pieces
            {
                SpawnDimond();
            }

            // Indices 0 to 2 are taken from the holder's FxSpawnPos, so it needs at least three
            // entries.
            for (int i = 0; i < 3; i++)
            {
                SpawnCelebrationFX(i);
            }
            
            GameObject starFX = ObjectPooling.instance.GetPooledObject("StarExplosionFX"); //star particle fx
            starFX.transform.position = diamondSpawnPos.position;
            starFX.SetActive(true);

            // Adds seven diamonds, then reports the level won a second later.
            GUIManager.instance.UpdateDiamond(7);
            yield return new WaitForSeconds(1f);
            GUIManager.instance.LevelStatus(true);
        }

        private void SpawnCelebrationFX(int value)
        {
            fxPos = transform.GetComponentInParent<ShapeHolder>().FxSpawnPos[value].position;

            GameObject cele = ObjectPooling.instance.GetPooledObject("CelebrationFX"); //celebrations fx
            cele.transform.position = fxPos;          
            cele.SetActive(true);
        }

        private void SpawnDimond()
        {
            GameObject dimond = ObjectPooling.instance.GetPooledObject("Diamond"); //glass piece fx

            // Each piece gets a random uniform scale from 0.25 to 0.5 and is placed inside a
            // one-unit cube around diamondSpawnPos.
            float scale = Random.Range(0.25f, 0.5f);
            dimond.transform.localScale = new Vector3(scale, scale, scale);
            dimond.SetActive(true);

            float x = Random.Range(diamondSpawnPos.position.x - 0.5f, diamondSpawnPos.position.x + 0.5f);
            float y = Random.Range(diamondSpawnPos.position.y - 0.5f, diamondSpawnPos.position.y + 0.5f);
            float z = Random.Range(diamondSpawnPos.position.z - 0.5f, diamondSpawnPos.position.z + 0.5f);

            dimond.transform.position = new Vector3(x, y, z);
            // Gravity on and kinematic off let the impulse move it: ±2 sideways on x and z, and 2
            // to 5 upward.
            dimond.GetComponent<Rigidbody>().useGravity = true;
            dimond.GetComponent<Rigidbody>().isKinematic = false;

            Vector3 force = Vector3.zero;
            force.x = Random.Range(-2f, 2f);
            force.z = Random.Range(-2f, 2f);
            force.y = Random.Range(2f, 5f);
            dimond.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        }
    }
}
