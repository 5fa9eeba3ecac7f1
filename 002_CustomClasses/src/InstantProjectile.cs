/*
 * Draws a reusable tracer that travels from a start point to an end point, with its progress taken
 * from network time rather than from accumulated tick time. Fire resets the per-shot state, aims
 * the object and activates it. Tick, driven by TickBehaviour after Start registers the object,
 * then calls SetPosition until the trip completes or the lifetime cap passes. At that point
 * Deactivate sets _hitSomething, and a coroutine hides the object after a delay scaled by its
 * current width. Awake must run before Fire, because it caches the transform, the camera and a
 * per-instance material.
 */
using System;
using System.Collections;
using Fabric;
using Framework.Tick;
using UnityEngine;

public class InstantProjectile : MonoBehaviour, ITickable
{
    const float TOTAL_MAXIMUM_LIFETIME = 120.0f;
    /// <summary>
    /// Base hide delay for environment hits, before scaling by distance and by current width.
    /// </summary>
    const float DESTR_DELAY = 0.0512f;
    
    public float projectileLength = 1f;

    float _creationTime;
    Vector3 _startPos;
    Vector3 _endPos;
    /// <summary>
    /// Fraction of the trip, compared against 0.75 times progress, at which the width starts
    /// shrinking; a value of 1 disables the shrink.
    /// </summary>
    float _scaleDownAtFraction;
    float _scaleDownDistance;
    /// <summary>
    /// Trip fraction at which the beam reaches full length, equal to projectileLength / distance.
    /// </summary>
    float _scrollUVToFraction;
    bool _reachedFullLength;

    Transform camTransform;
    Renderer _renderer;
    Transform _rendererT;
    Vector3 _originalPosition;

    /// <summary>
    /// Set once the trip ends; it stops SetPosition and makes Tick hold the object at the end
    /// point.
    /// </summary>
    bool _hitSomething = false;
    
    float _life;
    float _transitionTime = 0.4f;

    int _lifeFrames;

    Transform T;

    Material _material;
    Texture _originalTexture;

    bool _enabled;

    float _originalScale = 1f;
    float _scale;

    bool _shooterIsLocalPlayer;
    float _destructionWait = DESTR_DELAY;

    public void SetCustomTexture(Texture tex)
    {
        // A null texture restores the texture captured in Awake.
        if (tex == null)
        {
            ResetTexture();
            return;
        }
        
        if (_material != null)
        {
            _material.mainTexture = tex;
        }
    }

    public void ResetTexture()
    {
        if (_material != null)
        {
            _material.mainTexture = _originalTexture;
        }
    }

    void Awake()
    {
        camTransform = Camera.main.transform;
        
        _renderer = GetComponentInChildren<Renderer>();
        _rendererT = _renderer.transform;
        _originalPosition = _rendererT.localPosition;

        _originalScale = transform.localScale.x;

        T = transform;

        if (_renderer.sharedMaterial != null)
        {
            // The copy lets texture and offset changes affect only this instance, not other
            // renderers sharing the material.
            _material = new Material(_renderer.sharedMaterial);
            _originalTexture = _material.mainTexture;
            _renderer.sharedMaterial = _material;
        }
    }

    void Start()
    {
        TickBehaviour.Instance.Add(this);
    }

    void OnEnable()
    {
        _enabled = true;
    }

    void OnDisable()
    {
        _enabled = false;
    }

    public void Fire(Vector3 startPos, Vector3 endPos, float scaleDownDist, float speedMpS, TargetType targetType, bool shooterIsLocalPlayer)
    {
        _hitSomething = false;
        _life = 0;
        _lifeFrames = 0;

        _startPos = startPos;
        _endPos = endPos;
        T.position = startPos;

        // Using the direction to the camera as the up vector keeps the flat beam facing the viewer
        // while it points along the path.
        Vector3 cameraToModel = camTransform.position - T.position;
        T.LookAt(_endPos, cameraToModel);

        float distance = Vector3.Distance(startPos, endPos);
        // For example, 30 m at 300 m/s gives a 0.1 s trip.
        _transitionTime = distance / speedMpS;
        
        _scaleDownDistance = scaleDownDist;
        if (distance > scaleDownDist)
        {
            // For example, a 40 m shot with scaleDownDist 10 gives 0.25.
            _scaleDownAtFraction = scaleDownDist / distance;
        }
        else
        {
            _scaleDownAtFraction = 1;
        }
        _scrollUVToFraction = projectileLength / distance;
        
        gameObject.SetActive(true);
        _reachedFullLength = false;
 
        _creationTime = Simulation.NetworkTime.FloatTime;
        _shooterIsLocalPlayer = shooterIsLocalPlayer;

        // A shot to the environment waits the full DESTR_DELAY from 6 m up, and other targets wait
        // 0.1024 s from 4 m up; at 3 m, an environment hit waits 0.0512 × 0.5 = 0.0256 s.
        if (targetType == TargetType.Environment)
        {
            _destructionWait = DESTR_DELAY * Mathf.Clamp01(distance / 6f);
        }
        else
        {
            _destructionWait = 0.1024f * Mathf.Clamp01(distance / 4f);
        }

        // Places the beam at once, so its first visible frame already has the correct pose.
        SetPosition();
    }
    
    public void Tick(float deltaSec)
    {
        // Once the trip is finished, the object is only re-aimed at the end point, keeping its
        // heading, until the delayed hide runs.
        if (_hitSomething)
        {
            if (_enabled)
            {
                T.position = _endPos;
                Vector3 cameraToModel = camTransform.position - T.position;
                T.LookAt(_endPos + T.forward, cameraToModel);
            }
            return;
        }
        
        // _life only enforces the 120 s cap; the position itself comes from network time.
        _life += deltaSec;
        SetPosition();

        _lifeFrames++;
    }

    void SetPosition()
    {
        bool destroy = _life > TOTAL_MAXIMUM_LIFETIME;
        bool timeUp = destroy;

        // subtract 10ms as a compensation for packet-delay
        float passedDeltaTime = Simulation.NetworkTime.FloatTimeLerped - _creationTime - 0.01f;

        // For example, 0.05 s elapsed on a 0.1 s trip gives 0.5.
        float fraction = passedDeltaTime / _transitionTime;
        if (fraction >= 1.0f)
        {
            fraction = 1f;
            timeUp = true;
        }

        T.position = Vector3.Lerp(_startPos, _endPos, fraction);

        Vector3 cameraToModel = camTransform.position - T.position;
        T.LookAt(_endPos, cameraToModel);

        float modPass = fraction * 0.75f;

        // With a shrink point of 0.25 and arrival (modPass 0.75), the width is 0.25 / 0.75 ≈ 0.33;
        // a shrink point above 0.75 never triggers.
        if (_scaleDownAtFraction < 1 && modPass >= _scaleDownAtFraction)
        {
            SetScale(T, (1f - modPass) / (1f - _scaleDownAtFraction));
        }
        else {
            SetScale(T, 1f);
        }

        SetProjectileSize(fraction);

        if (timeUp)
        {
            Deactivate();
        }
    }

    void Deactivate()
    {
        _hitSomething = true;

        TaskRunner.Instance.Run(DeactivateWithDelay());
    }

    IEnumerator DeactivateWithDelay()
    {
        // A zero width hides the object after one end-of-frame; otherwise the wait shrinks along
        // with the width.
        if (_scale == 0f)
        {
            yield return WaitCache.WaitForEndOfFrame();
        }
        else
        {
            yield return WaitCache.GetWait(_destructionWait * _scale);
        }

        gameObject.SetActive(false);
    }

    void SetScale(Transform localTransform, float fraction)
    {
        // The factor is always recorded for the hide delay, but only non-local shooters have their
        // x width changed, keeping the sign and a 0.9 factor.
        _scale = fraction;
        if (!_shooterIsLocalPlayer)
        {   
            Vector3 scale = localTransform.localScale;
            scale.x = _originalScale * fraction * Mathf.Sign(scale.x) * 0.9f;
            localTransform.localScale = scale;
        }
    }

    void SetProjectileSize(float fraction)
    {
        if (!_reachedFullLength)
        {
            // For example, length 1 over 20 m gives 0.05; at a trip fraction of 0.025 this is 0.5,
            // so the texture offset is 0.5 and the renderer moves 0.5 units forward. After full
            // length is reached, nothing updates until the next Fire.
            float uvFraction = fraction / _scrollUVToFraction;
            if (uvFraction >= 1f)
            {
                uvFraction = 1f;
                _reachedFullLength = true;
            }

            float uvScrollFrac = 1f - uvFraction;

            if (_material != null)
            {
                _material.mainTextureOffset = new Vector2(0f, uvScrollFrac);
            }

            Vector3 rendererPos = _originalPosition;
            rendererPos.z += uvScrollFrac * projectileLength;
            _rendererT.localPosition = rendererPos;
        }
    }

    void OnDestroy()
    {
        TickBehaviour.Instance.Remove(this);
    }
}
