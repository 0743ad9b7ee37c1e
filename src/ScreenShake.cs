using UnityEngine;
using System;
using System.Collections;

public class ScreenShake : MonoBehaviour
{
    public static ScreenShake Instance;

    private bool shaking = false;
    private float secondsToShake = 0;
    private float secondsShaking = 0;

    [Range(0.00001f, 5f)]
    public float roughness; //how quickly the shake alternates back and forth, only effetcts on randomisez shaking
    private Vector3 originalPos;

    [SerializeField] private float shakeFadeInSeconds = 0.25f; //how long does it take for the shake effect to fade in and out.
    [SerializeField] private float shakeFadeOutSeconds = 0.1f;

    // Properties affecting the shake visually
    [Header("Parameters")]
    [Range(0, 100)] public float intensity = 8; //how rapid the screen is shaken, effects both random and directed shaking
    [Range(0.00001f, 0.99999f)] public float frequency = 0.999f; //determines how quickly the natural noise progresses, only effects noise shaking
    [Range(1, 4)]  public int noiseOctaves = 1; //numbers of overlapping noise "waves", more octaves evaluate more shake paths at the same time, more vibration, only effects noise shaking
    [Range(0.00001f, 100)] private float lacunarity = 2.5f; //Determines how natural noise is distributed over waves, only effects noise shaking
    [Range(0.00001f, 0.99999f)] public float burstFrequency = 0.99999f; // The chance that there will be a burst in noise on any given frame, represented as the time it will take on average to shake, only effects noise shaking
    [Range(0, 5)] public int burstContrast = 5; // The amount of damping placed on all the layers of noise

    void Start()
    {
        //makes sure we work as a singleton
        if (Instance)
        {
            // A second instance throws instead of replacing the first one.
            throw new System.InvalidOperationException("Screenshake Singleton Already Assigned, Cannot Assign To " + gameObject.name);
        }
        Instance = this;
    }

    //called to activate the screenshake behavior
    public void StartShake() //activators
    {
        shaking = true;
        // The rest position is captured here and restored when the shake ends, so moving the
        // object during a shake is undone.
        originalPos = transform.position;
        secondsToShake = 0.3f;
        secondsShaking = 0;
    }

    public IEnumerator StartShake(float secondsRemaining)
    {
        shaking = true;
        originalPos = transform.position;
        secondsShaking = 0;
        secondsToShake = secondsRemaining;
        // Update also ends the shake once secondsToShake has passed, so StopShake here may run
        // after the shake has already finished.
        yield return new WaitForSeconds(secondsRemaining);
        StopShake();
    }

    //called to stop shaking
    public void StopShake() //deactivators
    {
        shaking = false;
        transform.position = originalPos;
    }

    // Update is called once per frame
    void Update()
    {
        if (shaking)
        {
            secondsShaking += Time.deltaTime;
            if (secondsShaking > secondsToShake) //are we done shaking?
            {
                shaking = false;
                transform.position = originalPos;
                return;
            }

            // how much we shake an amount proportional to the time we've been shaking to enforce fading in and out
            float shakeIntensityFactor = 1;
            // Where the fade-in and fade-out overlap, as in the 0.3 second shake, the two factors
            // multiply, so the intensity falls smoothly instead of dropping when the fade-in ends.
            float secondsLeft = secondsToShake - secondsShaking;
            if (secondsShaking < shakeFadeInSeconds)
            { //is the shake effect fading in
                // Ramps 0 to 1, e.g. 0.1s into a 0.25s fade-in gives a factor of 0.4.
                shakeIntensityFactor = secondsShaking / shakeFadeInSeconds;
            }
            if (secondsLeft < shakeFadeOutSeconds)
            { // is the shake effect fading out
                // Ramps back to 0, e.g. 0.05s left of a 0.1s fade-out gives 0.5.
                shakeIntensityFactor *= secondsLeft / shakeFadeOutSeconds;
            }

            float maxUnwantedShake = 0.25f;

            // gives an offset from the rest position proportional to the amount of shakeIntensityFactor
            Vector2 newPos = NoiseGen.Shake2D(intensity * shakeIntensityFactor, frequency, noiseOctaves, roughness, lacunarity, burstFrequency, burstContrast, Time.time);

            // The step toward the noise target is capped at 0.25 units per axis per frame, so a
            // large intensity moves the transform gradually rather than jumping.
            float changeXAmount = originalPos.x + newPos.x - transform.position.x;
            changeXAmount = Mathf.Clamp(changeXAmount, -maxUnwantedShake, maxUnwantedShake);

            float changeYAmount = originalPos.y + newPos.y - transform.position.y;
            changeYAmount = Mathf.Clamp(changeYAmount, -maxUnwantedShake, maxUnwantedShake);

            // Z is kept so a camera keeps its depth while shaking.
            transform.position = new Vector3(transform.position.x + changeXAmount, transform.position.y + changeYAmount, transform.position.z);
        }
    }
}
