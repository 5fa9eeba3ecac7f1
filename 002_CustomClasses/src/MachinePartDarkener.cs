/*
 * Darkens a machine part or plays its repair animation. On Start it records each child mesh
 * renderer's shared materials, storing null for those without the health property. SetHealth,
 * InstantDamage and InstantRepair then swap those slots for materials supplied by the cache for a
 * given health value. One of the two InitializeForAutoRepair overloads must run before
 * PlayRepairAnimation. The first prepares an ordinary part; the second marks the component as
 * chassis, whose health is shown by writing the cube's health and having the editor batcher
 * recolour it. Either repair coroutine grows the transform to its original scale over the fade
 * duration, then destroys the component, which raises OnMachinePartDarkenerDestroyed and stops the
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Svelto.Tasks;
using UnityEngine;


public class MachinePartDarkener : MonoBehaviour, INotifyMachineRecoloured
{
	/// <summary>
	/// Raised from OnDestroy, which also runs when either repair coroutine destroys this component
	/// at its end.
	/// </summary>
	public Action OnMachinePartDarkenerDestroyed = () => { };

	/// <summary>
	/// Upper bound on the health fraction stored by the first InitializeForAutoRepair overload.
	/// </summary>
	public const float MAX_HEALTH_PERCENT = 0.8f;

	/// <summary>
	/// Holds one entry per renderer, with one item per shared-material slot in slot order: the
	/// original material, or null where it lacks the health property so that slot is left
	/// untouched.
	/// </summary>
	Dictionary<Renderer, RendererMaterialData> _materialData = new Dictionary<Renderer, RendererMaterialData>();

	private Mothership.MachineEditorBatcher _batcher;
	private bool _isChassis;
	private float _healthPercent;
	private Vector3 _originalScale;
	private List<Transform> _rootTransforms;
	private Renderer[] _renderers;
	private float _scale;
	private float _timeAlive;
	private float _fadeColorDuration;
	private TaskRoutine _task;
	private InstantiatedCube _cube;
	private int _initialHealth;

	public void Initialize()
	{
		// Fills the renderer list before Start, which only searches again when this was not
		// called.
		_renderers = GetComponentsInChildren<Renderer>();
	}

	void Start()
	{
		if (_renderers == null)
		{
			_renderers = GetComponentsInChildren<Renderer>();
		}

		InitializeMaterialData();
	}

	void ToggleRenderers(bool enabled)
	{
		foreach (var renderer in _renderers)
		{
			renderer.enabled = enabled;
		}
	}

	void InitializeMaterialData()
	{
		foreach (var renderer in _renderers)
		{
			// Only mesh and skinned mesh renderers get entries; others stay out of _materialData
			// and are never swapped.
			if (renderer is SkinnedMeshRenderer || renderer is MeshRenderer)
			{
				var originalMaterials = renderer.sharedMaterials;

				foreach (var originalMaterial in originalMaterials)
				{
					var material = originalMaterial;
					// Materials without the health property are registered with the cache as
					// ignored and stored as null, so indexes still line up with sharedMaterials.
					if (!originalMaterial.HasProperty(MachinePartDarkenerCache.HealthProperty))
					{
						MachinePartDarkenerCache.AddIgnoredMaterial(originalMaterial);

						material = null;
					}

					RendererMaterialData existingData;
					if (_materialData.TryGetValue(renderer, out existingData))
					{
						existingData.AddMaterial(material);
					}
					else
					{
						var data = new RendererMaterialData();
						data.AddMaterial(material);

						_materialData.Add(renderer, data);
					}
				}
			}
		}
	}

	#region Squad Deployment Setter
	internal void InitializeForAutoRepair(float fadeColorDuration, InstantiatedCube cube)
	{
		this._fadeColorDuration = fadeColorDuration;
		// The ratio is capped at MAX_HEALTH_PERCENT: cube health 50 of 100 gives 0.5, and 95 of
		// 100 gives 0.8.
		this._healthPercent = Math.Min(cube.health / (float)cube.totalHealth, MAX_HEALTH_PERCENT);
		this._originalScale = transform.localScale;

		// When totalHealth is non-zero, the capped ratio is at most 0.8, below this threshold, so
		// the object is deactivated here and UpdateRepairAnimation reactivates it on its first
		// step.
		if (_healthPercent < 0.98f)
		{
			gameObject.SetActive(false);
		}

		this._renderers = GetComponentsInChildren<Renderer>();
		foreach (var renderer in _renderers)
		{
			// Reading materials gives this renderer its own material instances, so setting _Health
			// here changes only this part.
			var materials = renderer.materials;
			foreach (var material in materials)
			{
				if (material.HasProperty("_Health"))
				{
					material.SetFloat("_Health", _healthPercent);
				}
			}
		}

		var particles = GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in particles)
		{
			UnityEngine.Object.Destroy(particle);
		}
	}
	/// <summary>
	/// In the chassis variant, no renderer or material work is done. The cube, its starting health
	/// and the batcher are kept so the animation can recolour the cube as its health rises, and
	/// _healthPercent is not set here.
	/// </summary>
	internal void InitializeForAutoRepair(float fadeColorDuration, InstantiatedCube cube, Mothership.MachineEditorBatcher batcher)
	{
		this._originalScale = transform.localScale;
		this._fadeColorDuration = fadeColorDuration;
		this._cube = cube;
		this._initialHealth = _cube.health;
		this._batcher = batcher;
		this._isChassis = true;
	}

	#endregion

	/// <summary>
	/// Walks up from the renderer's parent. Returns false if this component's transform is reached
	/// first, and true if a MeshRenderer is found before it or the chain ends without reaching it.
	/// </summary>
	bool CheckIfHasParentMeshRenderers(Renderer r)
	{
		Transform current = r.transform.parent;
		while (current != null)
		{
			if (current == transform)
			{
				return false;
			}

			if (current.GetComponent<MeshRenderer>() != null)
			{
				return true;
			}

			current = current.transform.parent;
		}

		return true;
	}

	public void InstantDamage()
	{
		// Stops a running repair animation so it cannot overwrite the state applied below.
		if(_task != null)
		{
			_task.Stop();
			_task = null;
		}

		if (_isChassis)
		{
			//Required to re-calculate the health colour of the machine
			_cube.health = _cube.totalHealth;
			_batcher.UpdateDamagedColor(_cube);
		}
		else
		{
			// Reapplies the health fraction stored by the first InitializeForAutoRepair overload.
			UpdateRenderersWithCaching(_healthPercent);
		}
	}

	public void SetHealth(float healthPercent)
	{
		UpdateRenderersWithCaching(healthPercent);
	}

	void UpdateRenderersWithCaching(float healthPercent)
	{
		var healthByte = MachinePartDarkenerCache.CompressFloat(healthPercent);

		healthByte += 1;

		foreach (var item in _materialData)
		{
			var renderer = item.Key;
			var data = item.Value;
			// The renderer's current shared-material array is edited and assigned back, since the
			// Unity getter returns a copy. Slot i lines up with data[i] because
			// InitializeMaterialData stored one entry per slot.
			var mats = renderer.sharedMaterials;
			for (int i = 0; i < data.Count; i++)
			{
				var mat = data[i];
				// Null marks an ignored material, so that slot keeps whatever the renderer
				// currently has.
				if (mat != null)
				{
					Material newMaterial;
					// The cache always starts from the original material recorded by
					// InitializeMaterialData, not a previously swapped one, and only a true result
					// replaces the slot.
					if (MachinePartDarkenerCache.ProcessMaterial(healthByte, mat, out newMaterial, healthPercent))
					{
						mats[i] = newMaterial;
					}
				}
			}

			renderer.sharedMaterials = mats;
		}
	}

	public void InstantRepair()
	{
		if (_isChassis)
		{
			//Required to re-calculate the health colour of the machine
			_cube.health = _cube.totalHealth;
			_batcher.UpdateDamagedColor(_cube);
		}
		else
		{
			// A health of 1 restores full-health materials.
			UpdateRenderersWithCaching(1);
		}

		// Setting elapsed time to the full duration makes a running repair coroutine take its
		// finishing branch on its next step.
		_timeAlive = _fadeColorDuration;
	}

	public bool HasAnimationStarted()
	{
		return _task != null;
	}

	public void PlayRepairAnimation()
	{
		// On restart, InstantDamage stops the current task and resets the visual state before a
		// new one begins.
		if (_task != null)
		{
			InstantDamage();
		}

		_timeAlive = 0;

		// The coroutine is chosen by whichever InitializeForAutoRepair overload was last used.
		_task = TaskRunner.Instance.CreateTask(_isChassis ? UpdateRepairAnimationChassis() : UpdateRepairAnimation());
		_task.Start();
	}

	System.Collections.IEnumerator UpdateRepairAnimationChassis()
	{
		while (true)
		{
			_timeAlive += Time.deltaTime;

			if (_timeAlive < _fadeColorDuration)
			{
				// Scale grows linearly and is multiplied by (1 - _healthPercent). With a 2 s
				// duration, 1 s elapsed and a fraction of 0, the scale is 0.5.
				_scale = (_timeAlive / _fadeColorDuration) * (1 - _healthPercent);

				ToggleRenderers(true);

				transform.localScale = _originalScale * _scale;

				// Health is interpolated toward full and truncated to int: initial 40 and total
				// 100 at the halfway point gives 70. The batcher recolours the cube each frame.
				_cube.health = (int)Mathf.Lerp(_initialHealth, _cube.totalHealth, _timeAlive / _fadeColorDuration);
				_batcher.UpdateDamagedColor(_cube);
				yield return null;
			}
			else
			{
				// On finishing, renderers are hidden and scale and full health are restored. The
				// component then removes itself, which triggers OnDestroy.
				ToggleRenderers(false);
				transform.localScale = _originalScale;

				_cube.health = _cube.totalHealth;
				_batcher.UpdateDamagedColor(_cube);

				Destroy(this);
				break;
			}
		}
	}


	System.Collections.IEnumerator UpdateRepairAnimation()
	{
		while (true)
		{
			// Undoes the deactivation done in the first InitializeForAutoRepair overload.
			if (gameObject.activeSelf == false)
			{
				gameObject.SetActive(true);
			}

			_timeAlive += Time.deltaTime;
			
			if (_timeAlive < _fadeColorDuration)
			{
				// Scale goes from 0 to the original size: a 0.5 s fade at 0.25 s elapsed gives
				// half size.
				_scale = _timeAlive / _fadeColorDuration;
				transform.localScale = _originalScale * _scale;
				
				yield return null;
			}
			else
			{
				transform.localScale = _originalScale;
				// Destroys only this component, leaving the part's GameObject in place.
				Destroy(this);
				break;
			}
		}
	}

	void OnDestroy()
	{
		// Listeners are notified before the task is stopped. Stopping here covers destruction
		// while an animation is still running.
		OnMachinePartDarkenerDestroyed();

		if (_task != null)
		{
			_task.Stop();
			_task = null;
		}
	}

	public void OnMachineRecoloured(bool isEnemy, int colourTeamId)
	{
		// Recolouring may replace the renderers' shared materials, so the cached originals are
		// rebuilt from the current ones.
		_materialData.Clear();
		InitializeMaterialData();
	}

	//Allow multiple materials and cache the original
	internal class RendererMaterialData
	{
		public List<Material> originalMaterials = new List<Material>();
		/// <summary>
		/// Incremented by each AddMaterial call, so it equals originalMaterials.Count.
		/// </summary>
		int _matCount;

		public void AddMaterial(Material mat)
		{
			originalMaterials.Add(mat);

			_matCount++;
		}

		public Material this[int i] { get { return originalMaterials[i]; } }

		public int Count
		{
			get { return _matCount; }
		}
	}
}
