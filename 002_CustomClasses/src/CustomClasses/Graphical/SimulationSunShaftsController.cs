/*
 * Adds sun shafts to the main camera when the scene has a sun, and brightens them while the camera
 * looks toward the sun. Each late tick moves a dummy emitter to the camera. Its child sits 100
 * units back along the sun's direction, so the shafts always come from a fixed offset toward the
 * sun.
 */
using UnityEngine;
using CustomClasses;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;

namespace CustomClasses.Graphical
{
	internal class SimulationSunShaftsController : SimpleEngine, IWaitForFrameworkInitialization, ILateTickable
	{
		[Inject(true)]
		internal CameraHelper camHelper { get; set; }

		SunShafts _effect;
		Transform _emitterDummy;
		Transform _cam;

		float _baseStrength;
		float _bonusStrength;
		float _lookAtSunBonusMult = 0.9f;

		public void OnFrameworkInitialized()
		{
			Utility.Console.SystemLog($"Initialize {GetType().Name}");

			Camera _camera = camHelper.GetMainCamera();
			_cam = _camera.transform;
			Light sun = GraphicsUtilities.FindSun();
			if(sun != null)
			{
				SunShafts sunShafts = _camera.gameObject.AddComponent<SunShafts>();
				_effect = sunShafts;
				GameObject emitterDummyObj = new GameObject("SunShaftsEmitterDummy");
				GameObject sunDummyObj = new GameObject("DirectionalDummy");

				_emitterDummy = emitterDummyObj.transform;
				Transform sunDummy = sunDummyObj.transform;

				sunDummy.SetParent(_emitterDummy);
				sunDummy.rotation = sun.transform.rotation;
				sunDummy.transform.position += (sun.transform.forward * -100);
				sunShafts.sunTransform = sunDummy;
				sunShafts.sunColor = sun.color;

				sunShafts.sunShaftIntensity = 0.5f;
				sunShafts.maxRadius = .5f;
				// Neptune levels get weaker shafts and half the look-at bonus (0.45).
				if(LobbyClientUnity.levelToEnter.Contains("Neptune"))
				{
					sunShafts.sunShaftIntensity = .287f;
					_lookAtSunBonusMult *= 0.5f;
				}

				sunShafts.simpleClearShader = AssetBundleContainer.GetShader("Hidden/SimpleClear");
				sunShafts.sunShaftsShader = AssetBundleContainer.GetShader("Hidden/SunShaftsComposite");

				_baseStrength = sunShafts.sunShaftIntensity;
			}
		}

		public void LateTick(float deltaSec)
		{
			Transform camTransform = _cam.transform;
			_emitterDummy.transform.position = camTransform.position;

			// The sun dummy shares the light's rotation, so its negated forward points toward the
			// sun, and the angle measures how far the camera looks away from it.
			float camSunAngle = Vector3.Angle(camTransform.forward, _effect.sunTransform.forward * -1);
			if(camSunAngle < 25)
			{
				// Example: at 10° the factor is 0.6, so the bonus eases toward 0.5 × 0.6 × 0.9 =
				// 0.27 and intensity toward 0.77. Past 25° the bonus eases back to zero.
				float factor = 1 - (camSunAngle / 25);
				_bonusStrength = Mathf.Lerp(_bonusStrength, (_baseStrength * factor) * _lookAtSunBonusMult, 6f * deltaSec);
				_effect.sunShaftIntensity = _baseStrength + _bonusStrength;
			}
			else
			{
				_bonusStrength = Mathf.Lerp(_bonusStrength, 0f, 6f * deltaSec);
				_effect.sunShaftIntensity = _baseStrength + _bonusStrength;
			}
		}
	}
}
