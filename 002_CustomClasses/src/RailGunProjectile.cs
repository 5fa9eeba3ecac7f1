/*
 * Draws a rail gun shot as a beam plus smoke stretched from the launch point to the hit point,
 * animated in late ticks until it disables itself. Awake caches materials and scales, and Fire
 * places and stretches the object for one shot and resets its age. LateTick then grows and fades
 * the smoke and scrolls and turns the beam, hiding the beam and finally the whole object. Enabling
 * and disabling the object register and unregister it with TickBehaviour.
 */
using UnityEngine;
using Framework.Tick;

public class RailGunProjectile : BeamGfxBase, ILateTickable
{
    public Transform smoke;
    public Transform beam;
    public float smokeScaleRate;
    public float smokeRotateRate;
    public float lifeTime;
    public float beamLifeTime;

    private float _age;
    private Vector3 _originalSmokeScale;
    private Transform _cameraTransform;
    private Vector3 smokeScaleVector;
    private Vector3 _hitPosition;
    private float _textureScaleMultiplier;
    private float _origTextureScale;
    private Transform _localTransform;
    private Color _smokeColor;
    private float _randMult;

    private void Awake()
    {
        _originalSmokeScale = smoke.localScale;

        smokeScaleVector = Vector3.one;
        smokeScaleVector.z = 0;
        _smokeMaterial = smoke.GetComponentInChildren<MeshRenderer>().materials[0];
        _beamMaterial = beam.GetComponentInChildren<MeshRenderer>().materials[0];
        _beamOriginalTex = _beamMaterial.mainTexture;
        _smokeColor = _smokeMaterial.GetColor("_TintColor");
        _textureScaleMultiplier = transform.localScale.z;
        _origTextureScale = _smokeMaterial.mainTextureScale.y;

        // Beam life is doubled, then raised a further 12.5% in Halloween battles, e.g. 0.5 becomes
        // 1.0, then 1.125.
        beamLifeTime *= 2f;
        if (LobbyClientUnity.isHalloweenBattle)
        {
            beamLifeTime *= (1.0f + 0.125f);
        }
    }

    public void Fire(Vector3 launchPosition, Vector3 hitPosition)
    {
        if (_cameraTransform == null)
        {
            _cameraTransform = Camera.main.transform;
        }

        _hitPosition = hitPosition;
        _localTransform = transform;

        smoke.localScale = _originalSmokeScale;
        _localTransform.position = launchPosition;
        Vector3 lookAtVector = _cameraTransform.position - _localTransform.position;
        // Using the camera direction as the up vector turns the flat effect toward the camera
        // while it points at the hit.
        _localTransform.LookAt(_hitPosition, lookAtVector);

        float distance = Vector3.Distance(launchPosition, _hitPosition);

        Vector2 smokeTexScale = _smokeMaterial.mainTextureScale;
        // Smoke texture tiling grows with shot length so the texture does not stretch, e.g. an
        // original tiling of 1, a distance of 30 and a z scale of 10 give 3.
        smokeTexScale.y = _origTextureScale * distance / _textureScaleMultiplier;
        _smokeMaterial.mainTextureScale = smokeTexScale;

        _localTransform.localScale = new Vector3(_localTransform.localScale.x, _localTransform.localScale.y, distance);

        beam.gameObject.SetActive(true);

        // Each shot ages at a random rate in [0.895, 1.075], so identical shots fade at slightly
        // different speeds.
        _randMult = Random.Range(0.895f, 1.075f);

        _age = 0f;
    }

    public void LateTick(float deltaSec)
    {
        if (deltaSec == 0)
        {
            return;
        }

        _age += deltaSec * _randMult;

        UpdateSmokeScale(deltaSec);
        UpdateFaceCamera();
        UpdateBeamScrolling();
        UpdateBeamLife();
        DeactivateWhenDead();
    }

    private void DeactivateWhenDead()
    {
        if (_age > lifeTime)
        {
            this.gameObject.SetActive(false);
        }
    }

    private void UpdateBeamLife()
    {
        if (_age >= beamLifeTime)
        {
            beam.gameObject.SetActive(false);
        }
    }

    private void UpdateSmokeScale(float deltaSec)
    {
        // Scales the step to a 60 fps frame and then by 7/8, so at 1/60 s this is 0.875.
        float dlTimeModifier = ((deltaSec / (1f / 60f)) * ((7f / 8f) * 1f));
        // Remaining life is squared, so growth and spin slow as the shot ages, while alpha falls
        // from 0.5 at age 0 to 0 at lifeTime.
        float opacityValue = ((lifeTime - _age) * (lifeTime - _age));

        Vector3 smokeScale = smoke.localScale;
        smokeScale += smokeScaleVector * opacityValue * smokeScaleRate * dlTimeModifier;

        _smokeColor.a = (lifeTime - _age) * 0.5f / lifeTime;
        _smokeMaterial.SetColor("_TintColor", _smokeColor);

        smoke.localScale = smokeScale;

        Quaternion smokeRotation = smoke.localRotation;
        Vector3 smokeRotationEuler = smokeRotation.eulerAngles;
        smokeRotationEuler.z += ((lifeTime * opacityValue * smokeRotateRate) * dlTimeModifier);
        smokeRotation.eulerAngles = smokeRotationEuler;
        smoke.localRotation = smokeRotation;
    }

    private void UpdateBeamScrolling()
    {
        // Because of the 1.2 factor, the offset runs from 1 to 0 by about 83% of beamLifeTime;
        // Clamp01 then keeps it at 0.
        var scroll = Mathf.Clamp01(_age / beamLifeTime * 1.2f);

        if (scroll <= 1f)
        {
            _beamMaterial.mainTextureOffset = new Vector2(0, 1f - scroll);
        }
    }

    private void UpdateFaceCamera()
    {
        Vector3 lookAtVector = (_cameraTransform.position - beam.position);
        beam.LookAt(_hitPosition, lookAtVector);
    }

    private void OnEnable()
    {
        TickBehaviour.Instance.AddLate(this);
    }

    private void OnDisable()
    {
        TickBehaviour.Instance.RemoveLate(this);
    }
}
