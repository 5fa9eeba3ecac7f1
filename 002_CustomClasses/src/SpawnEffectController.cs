/*
 * Plays a spawn effect in two phases. First a beam descends onto the object's position. Then a
 * sphere grows and fades while rings and rays play, and the machine is enabled partway through.
 * StartSpawnEffect tints the colors and starts the SpawnEffect coroutine, which runs for
 * beamDuration and then effectDuration before deactivating the game object. An optional light
 * follows the beam and is then replaced by a fading one. A late-tick timer deactivates the object
 * if it stays active well past the effect.
 */
using UnityEngine;
using System.Collections;
using System;
using CustomClasses;

public class SpawnEffectController : MonoBehaviour, Framework.Tick.ILateTickable
{
    private static readonly Color ColorWhite = Color.white;
    /// <summary>
    /// Falloff of flare brightness per unit of squared camera distance beyond MAX_FLARE_DISTANCE.
    /// </summary>
    private const float MODIFIER = 2.4E-05F;
	public Transform spawnSphere;
    private Renderer spawnSphereRenderer;
	public ParticleSystem spawnRays;
	public ParticleSystem spawnRings;
	public ParticleSystem spawnBlast;
	public LensFlare spawnLensFlare;
	public LineRenderer spawnBeam;

    public float beamDuration = 1;
    public float beamRetractSpeed = 2;
    public float effectDuration = 2;
    public float lensFlareStartSize = 0.2f;
    public float lensFlareMaxSize = 1.0f;
    private Color startColor = ColorWhite;
    private Color lightColor = ColorWhite;
    private Color colorClear = new Color(1f, 1f, 1f, 0f);
    private Color paintColor = ColorWhite;
    public const float MAX_FLARE_DISTANCE = 1500;
    public float beamStartHeight = 50f;

    private bool isSpawning;
	private Vector3 position;
    private Camera mainCam;
	private float _lifetime;

    /// <summary>
    /// Light color takes 40% of the tint, the beam start color 60%, and the full tint is kept for
    /// the rays.
    /// </summary>
    private void Paint(Color color)
    {
        lightColor = Color.Lerp(ColorWhite, color, 0.4f);
        startColor = Color.Lerp(ColorWhite, color, 0.6f);
        paintColor = color;
    }

	void Start ()
	{
		spawnLensFlare.enabled = false;
        if (mainCam == null)
        {
            mainCam = Camera.main;
        }
        spawnSphereRenderer = spawnSphere.renderer;
        // Stretches the inspector timings once, e.g. beamDuration 1 becomes 1.67 s and
        // beamRetractSpeed 2 becomes 1.65.
        beamDuration *= 1.67f;
        beamRetractSpeed *= 0.825f;
        effectDuration *= 1.1f;
	}

    public void StartSpawnEffect(float robotSize, Color color, Action enableMachineCallback)
    {
        // Ignores calls while an effect runs; OnDisable clears the flag so a deactivated effect
        // can start again.
        if(isSpawning) return;

        if (mainCam == null)
        {
            mainCam = Camera.main;
        }

        Paint(color);
        isSpawning = true;
        StartCoroutine(SpawnEffect(robotSize, enableMachineCallback));
    }

    private const float BEAM_LIGHT_DISTANCE = 48f;
    private const float BEAM_LIGHT_INTENSITY = 12f;
    private const float BEAM_FADELIGHT_FADETIME = .75f;
    private const float BEAM_FADELIGHT_DISTANCE_OFFSET = 10f;

    private void LightInit(Light light)
    {
        light.range = BEAM_LIGHT_DISTANCE;
        light.intensity = BEAM_LIGHT_INTENSITY;
        light.color = lightColor;
    }

    private void LightStage1_BeamLight(Light light, float lifeTime, float deltaSec)
    {
        // Range grows linearly over the first 0.2 s, e.g. 0.1 s gives 48 × 0.5 = 24.
        float range = Mathf.Min(1f, lifeTime / .2f);
        light.range = BEAM_LIGHT_DISTANCE * range;
    }

    private void LightStage2_FadeOutLight(Light light, float lifeTime, float deltaSec)
    {
        // At 0.375 s invFade is 0.5, giving an intensity of 13.2 × 0.125 = 1.65; past 0.75 s
        // invFade turns negative and the light object is deactivated.
        float invFade = 1f - lifeTime / BEAM_FADELIGHT_FADETIME;
        float fade = lifeTime / BEAM_FADELIGHT_FADETIME;
        if (invFade < 0f)
        {
            light.gameObject.SetActive(false);
            return;
        }
        light.range = BEAM_LIGHT_DISTANCE + BEAM_FADELIGHT_DISTANCE_OFFSET * fade;
        light.intensity = BEAM_LIGHT_INTENSITY * 1.1f * invFade*invFade*invFade;
        light.color = Color.Lerp(lightColor, Color.Lerp(lightColor, ColorWhite, .25f), invFade);
    }

    IEnumerator SpawnEffect(float robotSize, Action enableMachineCallback)
    {
		float timer = 0;
		position = transform.position;

        spawnRays.startColor = Color.Lerp(ColorWhite, paintColor, 0.67f);

		// The beam starts 2.5 × beamStartHeight above the object (125 units with the default 50)
		// and ends 4.667 below it. Both points are converted into the beam transform's local
		// space, where only y is set.
		Vector3 startPosition = position + 2.5f * beamStartHeight * Vector3.up;
		Vector3 startPositionBeam = spawnBeam.transform.InverseTransformPoint(startPosition);
		spawnBeam.SetPosition (0, new Vector3 (0f, startPositionBeam.y, 0f));
		spawnBeam.SetPosition (1, Vector3.zero);
		
		Vector3 beamEnd = position - Vector3.up * 4.667f;
		Vector3 beamEndPositionBeam = spawnBeam.transform.InverseTransformPoint(beamEnd);
        spawnBeam.SetColors(colorClear, startColor);
        spawnLensFlare.enabled = true;
        spawnLensFlare.brightness = lensFlareStartSize;
        float distanceFlareModifier = 1.0f;
        float curDist = 0;
        bool startBlast = false;

        BlinkingLightBehaviour beamLight = null;

        if (Config.Current.Graphics.Lighting.RespawnEffectLight && Config.Current.Graphics.Lighting.ValidateQuality(3))
        {
            beamLight = BlinkingLights.StartLight(startPosition, LightStage1_BeamLight, LightInit);
            beamLight.transform.SetParent(transform);
        }
        var lightOffset = Vector3.up * 0.2f;
        
        while(timer < beamDuration)
        {
            timer += Time.deltaTime;

            float progress = timer / beamDuration;
            if (mainCam != null)
                curDist = (mainCam.transform.position - transform.position).sqrMagnitude;
            else
                Utility.Console.LogWarning("[" + this.GetType().Name + "] Main camera is missing.");

            // Past the threshold, brightness drops linearly with squared distance, e.g.
            // sqrMagnitude 21,500 gives 1 − 20,000 × 0.000024 = 0.52. When the camera is nearer,
            // the modifier keeps its last value (1 at start).
            if (curDist > MAX_FLARE_DISTANCE)
            {
                distanceFlareModifier = 1.0f - (curDist - MAX_FLARE_DISTANCE) * MODIFIER;
            }
            else
            {
                curDist = 1.0f;
            }
            spawnLensFlare.transform.position = Vector3.Lerp(startPosition, position, progress);
            spawnLensFlare.brightness = lensFlareMaxSize * distanceFlareModifier * 0.5f;

			spawnBeam.SetPosition(1, new Vector3(0f, Mathf.Lerp(startPositionBeam.y, beamEndPositionBeam.y, progress), 0f));

            if (beamLight != null)
            {
                beamLight.transform.position = Vector3.Lerp(startPosition, position, progress) + lightOffset;
            }

            // Blast and rays start once, when 86.5% of the beam time has passed.
            if (timer / beamDuration > 0.865f && !startBlast)
            {
                startBlast = true;
                spawnBlast.Play();
                spawnRays.Play();
            }
            yield return null;
        }

        if (beamLight != null)
        {
            beamLight.gameObject.SetActive(false);
            BlinkingLights.StartLight(position + lightOffset, LightStage2_FadeOutLight, LightInit);
        }



        // In the second phase the rings last half the effect and the blast three quarters, and the
        // sphere starts fully opaque.
        timer = 0;
        spawnRings.startLifetime = effectDuration * 0.5f;
		spawnRings.startSize = robotSize * 1.5f * 0.05f;
        spawnBlast.startLifetime = effectDuration * 0.75f;
        spawnSphereRenderer.material.SetFloat("_Opacity", 1.0f);

		spawnRings.Play();

		bool stopRays = false;
		bool showRobot = false;
		
		Vector3 effectMaxSize = Vector3.one * robotSize;
		
		while(timer < effectDuration)
        {

            timer += Time.deltaTime;

			float progress = timer/effectDuration;
            if (mainCam != null)
                curDist = (mainCam.transform.position - transform.position).sqrMagnitude;
            else
                Utility.Console.LogWarning("[" + this.GetType().Name + "] Main camera is missing.");

            if (curDist > MAX_FLARE_DISTANCE)
            {
                distanceFlareModifier = 1.0f - (curDist - MAX_FLARE_DISTANCE) * MODIFIER;
            }
            else
            {
                curDist = 1.0f;
            }
			
			// In the first quarter the sphere grows from zero to robotSize. After that it grows to
			// 1.5× while fading out by progress 0.5, e.g. at progress 0.375 it is 1.25× with
			// opacity 0.5.
			if(progress <= 0.25f)
			{
				spawnSphere.localScale = Vector3.Lerp(Vector3.zero, effectMaxSize, progress*4);
			}
				
			spawnLensFlare.brightness = Mathf.Lerp(0f, lensFlareMaxSize * distanceFlareModifier, Mathf.Sin(Mathf.PI * (progress)));

			if(progress > 0.25f)
			{
				spawnSphereRenderer.material.SetFloat("_Opacity", Mathf.Lerp(1f, 0f, (progress - 0.25f)*4f));
				
				spawnSphere.localScale = Vector3.Lerp(effectMaxSize, effectMaxSize*1.5f, (progress - 0.25f)*4);
				// The machine is enabled once, on the first frame past a quarter of the effect. An
				// exception from the callback is logged so the effect still finishes.
				if (showRobot == false)
				{
					showRobot = true;
					try { if (enableMachineCallback != null) enableMachineCallback.Invoke(); }
					catch (Exception ex) { Utility.Console.LogError(new Exception(string.Format("[{0}] enableMachineCallback fail !", GetType()), ex)); }
					enableMachineCallback = null;
					yield return WaitCache.WaitForEndOfFrame();
				}
			}

			// The beam tail moves down and fades beamRetractSpeed times faster than progress; with
			// 1.65 it reaches the end at progress of about 0.61.
			spawnBeam.SetPosition (0, new Vector3 (0f, Mathf.Lerp(startPositionBeam.y, beamEndPositionBeam.y, progress * beamRetractSpeed), 0f));
			Color beamColorEnd = Color.Lerp(startColor, colorClear, progress * beamRetractSpeed);
			spawnBeam.SetColors(colorClear, beamColorEnd);
			
			if(timer/effectDuration > 0.5662f && !stopRays)
			{
				stopRays = true;
				spawnRays.Stop();
			}

			yield return null;
        }
		
		spawnRings.Stop();
		spawnRays.Stop();
		isSpawning = false;
		gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		// Starting at minus effectDuration makes the 15 s failsafe count from about the end of the
		// effect. On the first enable this runs before Start, so the unscaled duration is used.
		_lifetime = -this.effectDuration;
		TickBehaviour.Instance.AddLate(this);
	}
	
	void OnDisable()
	{
		isSpawning = false;
		TickBehaviour.Instance.RemoveLate(this);
	}

	/// <summary>
	/// The warning adds effectDuration back, reporting the total time since the object was enabled.
	/// </summary>
	public void LateTick(float dT)
	{
		_lifetime += dT;
		//this object should have been disabled pretty quickly, but we still somehow get the spawn effect get stuck
		if(_lifetime > 15)
		{
			gameObject.SetActive(false);
			Utility.Console.LogWarning(string.Format("Failsafe cleaned up a Spawn Effect, lifetime: {0}. Most likely the effect got stuck somehow.", _lifetime + this.effectDuration));
		}
	}
}
