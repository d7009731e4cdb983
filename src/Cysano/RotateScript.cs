/*
 * Spins the object about its up axis, following a looping list of speed and duration steps. When a
 * step's time runs out, a coroutine eases from the old speed to the new one over up to one second.
 * It eases in when the speed magnitude falls and eases out when it rises. The step timer is paused
 * during the ease, but rotation continues. SetSettings must be called before anything moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace Cysano
{
	public class RotateScript : MonoBehaviour
{
    #region Member Variables
    private List<RotationElement>rotationElements;
    private float currentTime;
    private float currentLerpTime;
    private int rotationIndex;
    private bool startRotating;
    private bool lerping;
    /// <summary>
    /// Ease length in seconds. Once the ease reaches this time, currentSpeed equals newSpeed and
    /// the coroutine ends.
    /// </summary>
    private float maxLerpTime=1f;
    private float currentSpeed, newSpeed, oldSpeed;
    #endregion Member Variables

    public bool StartRotating
    {
        get => startRotating;
        set => startRotating = value;
    }

    public void SetSettings(RotationElement[] _rotationElements)
	{
        rotationElements =_rotationElements.ToList();
        // rotationIndex is not reset, so a repeat call resumes at the current index in the new
        // list.
        currentTime = rotationElements[rotationIndex].Duration;
        currentSpeed = rotationElements[rotationIndex].Speed;
        startRotating = true;
	}

	private void Update()
	{
        if (!startRotating)
            return;
        // Skipping the countdown while lerping stops a second coroutine from starting on top of
        // the first.
        if (!lerping)
		{
            currentTime -= Time.deltaTime;

            if (currentTime <= 0)
            {
                oldSpeed = rotationElements[rotationIndex].Speed;
                rotationIndex++;
                // Wraps to the first step after the last, so a three-step list runs 0, 1, 2, 0 and
                // so on.
                rotationIndex=rotationIndex<rotationElements.Count?rotationIndex:0;
                currentTime = rotationElements[rotationIndex].Duration;
                newSpeed = rotationElements[rotationIndex].Speed;
                currentLerpTime = 0;
                lerping = true;
                StartCoroutine(LerpRoutine());
            }
        }
        transform.Rotate(Vector3.up, currentSpeed * Time.deltaTime);
    }

    IEnumerator LerpRoutine()
    {
        bool reachedSpeed = false;
        while (!reachedSpeed)
        {
            // Speeds within 0.01 snap to the target, which ends the loop.
            if (Mathf.Abs(currentSpeed - newSpeed) <= 0.01f)
            {
                reachedSpeed = true;
                currentSpeed = newSpeed;
                break;
            }

            currentLerpTime += Time.deltaTime;
            float time = Mathf.Clamp(currentLerpTime / maxLerpTime, 0, 1);
            // At the halfway point, slowing down gives 1 - cos(pi/4) ≈ 0.29 and speeding up gives
            // sin(pi/4) ≈ 0.71. Equal magnitudes, including opposite signs, stay linear.
            if (Mathf.Abs(oldSpeed) > Mathf.Abs(newSpeed))
                time = 1 - Mathf.Cos(time * Mathf.PI * 0.5f);
            else if (Mathf.Abs(oldSpeed) < Mathf.Abs(newSpeed))
                time = Mathf.Sin(time * Mathf.PI * 0.5f);


            currentSpeed = Mathf.Lerp(oldSpeed, newSpeed, time);
            yield return null;
        }

        lerping = false;
    }
}
}
