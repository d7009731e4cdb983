/*
 * Drives the player ship. Each frame it re-renders a reflection probe on a timer, then, while
 * shooting is allowed and the level has not failed, fires pooled balls while the pointer is held
 * off the UI. Shots are limited by the fire rate and by maxBalls. Pitch climbs with each shot in a
 * held burst and resets on release or at the cap. Start must read FIRE_RATE before any shot.
 * MoveTowardTarget turns and moves the ship with DOTween, then calls BaseScript's StartStage or
 * StageCompleted depending on the count's parity.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Cysano
{
	public class PlayerScript : MonoBehaviour
{
    #region Member Variables
    public static PlayerScript instance;
    [SerializeField] private ReflectionProbe probe;
    [SerializeField] private float probeRefreshRate = 0.1f;
    [SerializeField] private ParticleSystem bgFx;
    [SerializeField] private MeshRenderer spaceShipRenderer;
    [SerializeField] private GameObject ballSpawnPos, playerModelHolder, cameraObj;
    [SerializeField] private int maxBalls;

    [SerializeField] private Camera skyCamera;
    // member variables
    private int currentBall;
    /// <summary>
    /// Countdown until the next shot. It starts at fireRate, so the first shot waits one full
    /// interval.
    /// </summary>
    private float currentRateTime;
    private bool canShoot, shooting;
    private int ballScore;
    private float currentRefreshRate;
    private float fireRate;
    private Color emissionCol;
    /// <summary>
    /// Pitch passed to each ball. It rises by 0.1 per shot while the pointer is held and stops
    /// growing near 3.
    /// </summary>
    private float pitch = 1;

    public bool Shooting { get => shooting; }
    #endregion Member Variables

    #region Properties

    public ParticleSystem BackgroundFx
    {
        get => bgFx;
        set => bgFx = value;
    }

    public bool CanShoot
    {
        get=>canShoot;
        set=>canShoot=value;
    }

    public int MaxBalls
    {
        get=>maxBalls;
        set=>maxBalls=value;
    }

    public int BallScore
    {
        get => ballScore;
        set => ballScore = value;
    }

    public int CurrentBalls
    {
        get => currentBall;
        set => currentBall = value;
    }

    public float FireRate
    {
        get => fireRate;
    }

    #endregion Properties

    #region System Methods

    private void Awake()
    {
        // A later copy does not replace the static instance, but it is not destroyed either.
        if(instance == null)
        {
            instance = this;
        }
        
        // Starting at zero makes the probe render on the very first Update.
        currentRefreshRate = 0f;

    }

    private void Start()
    {
        // Invariant culture makes "0.1" parse the same on devices that use comma decimals. Text
        // that is not a number keeps ConfigScript's value.
        float remoteFireRate;
        if (float.TryParse(FirebaseManager.instance.GetStringValueRemoteConfig("FIRE_RATE"), NumberStyles.Float, CultureInfo.InvariantCulture, out remoteFireRate))
        {
            ConfigScript.FIRE_RATE = remoteFireRate;
        }
        fireRate = ConfigScript.FIRE_RATE;
        currentRateTime = fireRate;
    }
    
    public void BasicSettings()
    {
        var fxMain = bgFx.main;
        fxMain.startColor = Color.white;
    }
    
    private void Update()
    {
        // The probe refresh comes before the shooting guard, so reflections keep updating while
        // shooting is disabled or the level has failed.
        currentRefreshRate -= Time.deltaTime;

        if (currentRefreshRate <= 0f)
        {
            currentRefreshRate = probeRefreshRate;
            probe.RenderProbe();
        }
        
        if (!canShoot || GameDetails.instance.levelFailed)
        {
            return;
        }

        // Sitting after the guard, the countdown pauses whenever shooting is disabled.
        if (currentRateTime > 0f)
        {
            currentRateTime -= Time.deltaTime;
        }

        // On the frame of release, GetMouseButton is false, so the GetMouseButtonUp branch runs.
        if (Input.GetMouseButton(0))
        {
            if (currentBall < maxBalls)
            {
                if (!IsPointerOverUIObject(Input.mousePosition))
                {
                    // This runs on every held frame over the play area, not only on frames that
                    // fire.
                    GUIManager.instance.DeactivateMainMenu();
                    if (currentRateTime <= 0f)
                    {
                        if (!shooting)
                        {
                            shooting = true;
                        }

                        // The timer is reset to the full interval, so overshoot is dropped. With
                        // fireRate 0.1 and 0.016-second frames, a shot fires on every seventh
                        // frame (0.112 s).
                        currentRateTime = fireRate;
                        SpawnBalls();
                    }
                }
            }
            else if(currentBall >= maxBalls)
            {
                pitch = 1f;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (shooting)
            {
                shooting = false;
            }

            pitch = 1;
        }
    }
    #endregion System Methods

    #region Public Methods

    private void SpawnBalls()
    {
        
        playerModelHolder.transform.DOLocalMoveZ(-0.2f, 0.1f);
        playerModelHolder.transform.DOLocalMoveZ(0f, 0.1f).SetDelay(0.1f);
        
        GameObject obj = ObjectPooling.instance.GetPooledObject("Balls");
        obj.transform.position = ballSpawnPos.transform.position;
        obj.transform.rotation = transform.rotation;
        obj.SetActive(true);
        // Shooting is already true whenever Update calls this, so pitch goes 1.1, 1.2 and so on
        // while the button stays held.
        if (Shooting&&pitch<3)
        {
            pitch += 0.1f;
        }
        obj.GetComponent<BallScript>().ShootBall(transform.forward, pitch);
        // Counts toward maxBalls. Nothing in this class lowers it; it is exposed through
        // CurrentBalls.
        currentBall++;
    }

    public void MoveTowardTarget(Vector3 target,int count, float angle)
    {
        transform.DORotate(new Vector3(0, angle, 0), .2f).SetDelay(0f);
        // The ship rotates for 0.2 s, then moves for 1 s. An even count then starts the next
        // stage, and an odd count completes the stage.
        if (count % 2 == 0)
        {
            transform.DOMove(target, 1).SetDelay(0.2f).OnComplete(BaseScript.instance.StartStage);
        }
        else
        {
            transform.DOMove(target, 1).SetDelay(0.2f).OnComplete(BaseScript.instance.StageCompleted);
        }
    }

    public void CameraShake()
    {
        Handheld.Vibrate();
        // Shakes for 0.5 s with strength 0.6, vibrato 10 and randomness 10.
        cameraObj.transform.DOShakePosition(0.5f, 0.6f, 10, 10);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Any raycast hit from the event system's raycasters at this position counts as being over UI,
    /// which blocks firing.
    /// </summary>
    private bool IsPointerOverUIObject(Vector2 pos)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(pos.x, pos.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    #endregion Private Methods
}
}
