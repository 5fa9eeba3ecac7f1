/*
 * Plays a tower's team-capture effect. ChangeTeam cancels every running effect coroutine and
 * starts SwitchTeam. SwitchTeam ramps the beam pulse up over beamOffTime, recolours the beam,
 * waits dramaticPause, then ramps the pulse back over beamOnTime; late in that ramp it recolours
 * particles and starts BlastSphere, which grows a sphere, drives the lens flare and invokes the
 * respawn callback. BeamParticleEffect runs alongside, jittering and resizing the beam particles.
 * Optional lights go through BlinkingLights, with Light_Initial and Light_BigBlast passed as
 * callbacks that receive the light and its lifetime.
 */
using System.Collections;
using System;
using CustomClasses;
using UnityEngine;

public class FusionTowerEffect : MonoBehaviour
{
    
   

	public bool isMyTeam;
    public float beamOffTime = 1f;
    public float beamOnTime = 0.5f;
    public float dramaticPause = 0.5f;
	public float particleBeamsDuration = 3.0f;
	public float blastSphereMaxSize = 85f;
	public float blastSphereTime = 1.0f;
	public float blastSphereDelay;
	public float maxFlareSize = 1.0f;
    public float beamMovePower = 10f;
    public float beamMaxSize = 1.5f;
    /// <summary>
    /// Index 0 colours the local player's team and index 1 the other team, so at least two entries
    /// are needed.
    /// </summary>
    public Color[] teamColors;
	public LensFlare flare;
	/// <summary>
	/// Set true by ChangeTeam and cleared only when SwitchTeam's last loop finishes.
	/// </summary>
	public bool isSwitchingteams;

	public Renderer beamRenderer;
	/// <summary>
	/// Indexed directly from 0 to 5, so at least six entries are needed. Entries 1 and 2 are
	/// resized by BeamParticleEffect, and 1 is also moved. Entries 3 and 4 are team-coloured in
	/// SwitchTeam, 3 is recoloured in ChangeColors, and 0 and 5 play when a capture starts.
	/// </summary>
	public ParticleSystem[] particles;
    public Transform blastSphere;
	private Material blastSphereMaterial;

    /// <summary>
    /// Rest position of the beam particle; BeamParticleEffect offsets from it and restores it.
    /// </summary>
    private Vector3 beamParticleLocation;

    private void Start()
    {
        if (LobbyClientUnity.isHalloweenBattle)
        {
            teamColors[0] = TeamColourUtility.particleColours[0];
            teamColors[1] = TeamColourUtility.particleColours[1];
        }
        flare.brightness = 0f;
        // Renderer.material gives this renderer its own material instance, so the colour and
        // opacity changes don't reach other towers.
        blastSphereMaterial = blastSphere.renderer.material;
        beamParticleLocation = particles[1].transform.localPosition;
        float pulseSpeed = beamRenderer.material.GetFloat("_PulseSpeed");
        // Each tower gets a pulse speed within 5% of the material's value; for example, 2 becomes
        // a value from 1.9 to 2.1.
        beamRenderer.material.SetFloat("_PulseSpeed", UnityEngine.Random.Range(pulseSpeed * 0.95f, pulseSpeed * 1.05f));
        // Baseline strength: SwitchTeam ramps from it to 1 and back.
        pulseStrength = beamRenderer.material.GetFloat("_PulseStrength");
        // A 0.5 s pause becomes 0.505 s.
        dramaticPause = dramaticPause * 1.01f;
        if (MaterialFixer.useMagentaNeutralProtonium)
        {
            beamRenderer.material.SetColor("_Color", Color.Lerp(Color.white, Color.magenta, .75f));
        }
	}

    public void ChangeTeam(bool isMyTeam, Action respawnCrystalsCallback, int teamId, int prevTeam)
    {
        isSwitchingteams = true;
        // Stopping every coroutine also cancels a BlastSphere that has not yet reached phase 0.4,
        // so its respawn callback is not invoked.
        StopAllCoroutines();
        StartCoroutine(SwitchTeam(isMyTeam, respawnCrystalsCallback, teamId, prevTeam));
    }

    private IEnumerator SwitchTeam(bool isMyTeam, Action respawnCrystalsCallback, int teamId, int prevTeamId)
    {
        TeamColourUtility.ColourParticles(!isMyTeam, particles[3].gameObject, teamId, 1f);
		TeamColourUtility.ColourParticles(!isMyTeam, particles[4].gameObject, teamId, 1f);

		// Maps to a teamColors index: 0 for the local team, 1 otherwise.
		int teamNumber = !isMyTeam ? 1 : 0;
		// The previous owner gets the same 0/1 index by comparing its id with the local team.
		int prevTeam = prevTeamId == LobbyClientUnity.GetMyTeam() ? 0 : 1;

        if (Config.Current.Graphics.Lighting.FusionTowerCaptureLight && Config.Current.Graphics.Lighting.ValidateQuality())
        {
            BlinkingLightBehaviour light = BlinkingLights.StartLight(blastSphere.transform.position, Light_Initial);
            // A previous id of -1 gives a white-magenta blend, at 0.85 or 0.085 depending on the
            // flag; 250 gives a fixed orange.
            if (prevTeamId == -1)
            {
                if (MaterialFixer.useMagentaNeutralProtonium)
                {
                    light.light.color = Color.Lerp(Color.white, Color.magenta, .85f);
                }
                else
                {
                    light.light.color = Color.Lerp(Color.white, Color.magenta, .085f);
                }
            }
            else if (prevTeamId == 250)
            {
                light.light.color = new Color(0.91f, 0.5f, 0.01f, 1f);
            }
            else
            {
                light.light.color = teamColors[prevTeam];
            }
        }
        particles[5].Play();
		float timer = 0f;
		particles[0].Play();

		particles[1].startSize = 0.25f;
        particles[2].startSize = 0.25f;
        particles[1].Play();

		blastSphere.localScale = Vector3.zero;
        blastSphere.gameObject.SetActive(true);

		bool hasChangedColors = false;

        StartCoroutine(BeamParticleEffect());

        // Mathf.Lerp clamps t, so a phase that overshoots 1 on the last frame holds the pulse at
        // 1. With beamOffTime 1, a frame at 0.5 s sets it halfway from pulseStrength to 1.
        while (timer <= beamOffTime)
		{
			timer += Time.deltaTime;
            float phase = timer/beamOffTime;
            float pulseAdd = Mathf.Lerp(pulseStrength, 1f, phase);
            beamRenderer.material.SetFloat("_PulseStrength", pulseAdd);
            
            yield return null;
		}
		timer = 0f;
		
		if (teamId == 250)
		{
            beamRenderer.material.SetColor("_Color", new Color(0.91f, 0.5f, 0.01f, 1f));
        }
        else
		{
			beamRenderer.material.SetColor("_Color", teamColors[teamNumber]);
        }

        yield return WaitCache.GetWait(dramaticPause);

        if (Config.Current.Graphics.Lighting.FusionTowerCaptureLight && Config.Current.Graphics.Lighting.ValidateQuality())
        {
            BlinkingLightBehaviour light = BlinkingLights.StartLight(blastSphere.transform.position, Light_BigBlast);
            if (teamId == 250)
            {
                light.light.color = new Color(0.91f, 0.5f, 0.01f, 1f);
            }
            else
            {
                light.light.color = teamColors[teamNumber];
            }
        }
		while (timer <= beamOnTime)
		{
			timer += Time.deltaTime;
            float phase = timer/beamOnTime;
            float pulseStrDelta = Mathf.Lerp(1f, pulseStrength, phase);
            beamRenderer.material.SetFloat("_PulseStrength", pulseStrDelta);

            // Fires once; with beamOnTime 0.5 that happens after about 0.45 s.
            if (phase > 0.9f && !hasChangedColors)
			{
				hasChangedColors = true;
				particles[4].Play();
				ChangeColors(teamNumber, teamId);
				StartCoroutine(BlastSphere(teamNumber, respawnCrystalsCallback));
			}

			yield return null;
		}
        isSwitchingteams = false;
    }

    /// <summary>
    /// The phase falls from 1 to 0 over about 0.667 s. At the start the range is 45 and the
    /// intensity 10.01; halfway, the range is 30. The light switches off once the phase is under
    /// 0.01.
    /// </summary>
    void Light_Initial(Light light, float lifeTime, float deltaSec)
    {
        const float fadeTime = 0.6667f;
        float phase = Mathf.Clamp01(1f - lifeTime / fadeTime);
        light.range = 15f + 30f * phase;
        light.intensity = 0.01f + 10f * phase;
        light.gameObject.SetActive(phase >= 0.01f);
    }
    /// <summary>
    /// Leaves the light untouched for the first 0.53 s, then fades it over 1.024 s: the range drops
    /// from 120 to 40 and the light switches off at a phase under 0.01.
    /// </summary>
    void Light_BigBlast(Light light, float lifeTime, float deltaSec)
    {
        const float delay = 0.53f;
        const float fadeTime = 1.024f;
        if (lifeTime < delay)
            return;
        lifeTime -= delay;

        float phase = Mathf.Clamp01(((fadeTime - lifeTime) / (fadeTime)));
        light.range = 40f + 80f * phase;
        light.intensity = 0.01f + 10f * phase;
        light.gameObject.SetActive(phase >= 0.01f);
    }

    private void ChangeColors(int teamColor, int teamId)
	{
        // Averages the team colour with white, so red (1,0,0) becomes (1,0.5,0.5); team id 250
        // uses a fixed orange instead.
        Color particleColor = (teamColors[teamColor] + Color.white) * 0.5f;
        if (teamId == 250)
        {
            particleColor = new Color(0.8f, 0.3f, 0.01f);
        }
        particleColor.a = 1f;
		particles[3].startColor = particleColor;
		particles[3].Play();
		// Particles 0 and 1 stop here; BlastSphere plays 0 again after blastSphereDelay.
		particles[0].Stop();
		particles[1].Stop();
	}

	private IEnumerator BlastSphere(int teamNumber, Action respawnCrystalsCallback)
	{
		bool notifiedCrystalsReadyForRespawn = false;
		float timer = 0;
		Vector3 blastSphereNewSize = Vector3.one * blastSphereMaxSize;
		// For red, (2·1+1, 1, 1)·0.33 gives (0.99, 0.33, 0.33): the team colour brightened toward
		// white. Alpha is then forced to 1.
		Color blastSphereColor = teamColors[teamNumber] * 2f + Color.white;
		blastSphereColor = blastSphereColor * 0.33f;
        blastSphereColor.a = 1f;
		blastSphereMaterial.SetColor("_Color", blastSphereColor);
		blastSphereMaterial.SetFloat("_Opacity", 1f);
		
		yield return WaitCache.GetWait(blastSphereDelay);
		particles[0].Play();

		while (timer <= blastSphereTime)
		{
			timer += Time.deltaTime;
			float phase = timer / blastSphereTime;
			blastSphere.localScale = Vector3.Lerp(Vector3.zero, blastSphereNewSize, phase);
			
			if (phase < 0.8f)
			{
				// Below phase 0.8, the flare rises from half to full brightness and back along
				// sin(πφ); at φ 0.5 it is at full maxFlareSize.
				float flareStrength = Mathf.Lerp(maxFlareSize * 0.5f, maxFlareSize, Mathf.Sin(Mathf.PI * phase));
				flare.brightness = flareStrength;
			}

			// The respawn callback runs once, on the first frame past 40% of blastSphereTime.
			if (phase > 0.4f && !notifiedCrystalsReadyForRespawn)
			{
				// Respawn crystals
				notifiedCrystalsReadyForRespawn = true;
				respawnCrystalsCallback();
            }

            if (phase > 0.8f)
			{
				// (phase − 0.8)·5 maps the last 20% onto 0 to 1; at phase 0.9 the opacity is 0.5.
				blastSphereMaterial.SetFloat("_Opacity", Mathf.Lerp(1f, 0f, (phase - 0.8f) * 5));
				flare.brightness = Mathf.Lerp(maxFlareSize * 0.5f, 0f, (phase - 0.8f) * 5);
			}
			yield return null;
		}
		yield return WaitCache.GetWait(0.5f);
		particles[0].Stop();
		blastSphere.gameObject.SetActive(false);
		yield break;
	}

    private float pulseStrength;

    /// <summary>
    /// Both this coroutine and BlastSphere write flare.brightness while they overlap.
    /// </summary>
    private IEnumerator BeamParticleEffect()
    {
        float timer = 0;
        Transform beamParticle = particles[1].transform;
        while (timer < particleBeamsDuration)
        {
            timer += Time.deltaTime;
            float phase = timer / particleBeamsDuration;
            if(phase < 0.8f)
            {
                // Multiplying by 1.25 makes the size reach beamMaxSize exactly at phase 0.8.
                particles[1].startSize = Mathf.Lerp(0.25f, beamMaxSize, phase * 1.25f); 
                particles[2].startSize = Mathf.Lerp(0.25f, beamMaxSize, phase * 1.25f); 
                // The random offset per axis is up to ±beamMovePower scaled by phase, so the
                // jitter grows as the effect runs.
                Vector3 newPower = new Vector3( UnityEngine.Random.Range(-beamMovePower, beamMovePower) * phase + beamParticleLocation.x,
                                                UnityEngine.Random.Range(-beamMovePower, beamMovePower) * phase + beamParticleLocation.y,
                                                UnityEngine.Random.Range(-beamMovePower, beamMovePower) * phase + beamParticleLocation.z);
                beamParticle.transform.localPosition = newPower;
            }
            else
            {
                beamParticle.transform.localPosition = beamParticleLocation;
                // In the last 20%, the size shrinks from beamMaxSize to 0 while the particle sits
                // at rest.
                particles[1].startSize = Mathf.Lerp(beamMaxSize, 0f, (phase - 0.8f) * 5);
                particles[2].startSize = Mathf.Lerp(beamMaxSize, 0f, (phase - 0.8f) * 5);
            }
            flare.brightness = Mathf.Lerp(0f, maxFlareSize * 0.5f, Mathf.Sin(Mathf.PI * phase));
            yield return null;
        }
        // Restores the rest position after a final frame that overshoots.
        beamParticle.transform.localPosition = beamParticleLocation;
    }
}
