/*
 * Drives an orbit camera around a fixed point two units above the origin. HandleCharacterInput
 * only stores the latest mouse and zoom axes, and Tick uses them. Each tick the zoom distance
 * changes, but the orbit angles change only while the right mouse button is held. Tick then places
 * the camera and aims it at the pivot. OnDependenciesInjected must run first, because Tick writes
 * to the transform of the camera object it builds.
 */
using UnityEngine;
using Svelto.IoC;
using Framework.ES;

namespace CustomClasses.DamageSimulator
{
    public class DamageSimulatorCameraController : IInitialize, IHandleCharacterInput, IComponent, IInputComponent, Framework.Tick.ITickable
    {

        private const float minDistance = 2f;
        private const float maxDistance = 25.0f;
        private const float scrollSensitivity = 180f;

        private const float sensitivity = 64f;

        /// <summary>
        /// Y_ANGLE_MIN_CAM bounds the stored currentY, but Y_ANGLE_MIN bounds the pitch actually
        /// used. So currentY can rest anywhere from -85 to -22 while the camera stays at -22.
        /// </summary>
        private const float Y_ANGLE_MIN = -22f;

        private const float Y_ANGLE_MIN_CAM = -85f;

        private const float Y_ANGLE_MAX = 75f;

        public float distance = 10f;
        public GameObject camObject;
        public Camera cam;
        Vector3 pivot = Vector3.up * 2.0f;

        float distanceLerp = 0;


        public float currentX = 0;
        public float currentY = 0;

        [Inject(true)] IGameObjectFactory goFactory { get; set; }

        float _inputMouseX;
        float _inputMouseY;
        float _inputMouseScroll;

        public void HandleCharacterInput(InputCharacterData data)
        {
            this._inputMouseX = data[CharacterInputAxis.MOUSE_X];
            this._inputMouseY = data[CharacterInputAxis.MOUSE_Y];
            // Negated so a positive zoom axis shortens the distance; with zoom 1 and a 0.02 s
            // tick, distance drops by 180 × 0.02 = 3.6 before clamping.
            this._inputMouseScroll = -data[CharacterInputAxis.ZOOM_IN_OUT];
        }

        public void OnDependenciesInjected()
        {

            var camPrefab = AssetBundleContainer.LoadGameObject("DamageSimulatorCamera", "DamageSimulatorPrefabs");
            this.camObject = this.goFactory.Build(camPrefab);
            this.camObject.name = "DamageSimulatorCamera";
            this.cam = camObject.GetComponent<Camera>();
        }

        public void Tick(float deltaSec)
        {
            this.distance += this._inputMouseScroll * scrollSensitivity * deltaSec;
            this.distance = Mathf.Clamp(this.distance, minDistance, maxDistance);


            if (Input.GetMouseButton(1))
            {
                var delta = sensitivity * deltaSec;
                this.currentX += this._inputMouseX * delta;
                this.currentY -= this._inputMouseY * delta;
                this.currentY = Mathf.Clamp(this.currentY, Y_ANGLE_MIN_CAM, Y_ANGLE_MAX);
            }

            // Closes 35% of the remaining gap per tick, not per second. Starting from 0 toward 10
            // it goes 3.5, then 5.775, so the camera eases out from the pivot.
            this.distanceLerp = Mathf.Lerp(this.distanceLerp, this.distance, 0.35f);

            var negDistance = new Vector3(0.0f, 0.0f, -distanceLerp);
            var rotation = Quaternion.Euler(Mathf.Clamp(this.currentY, Y_ANGLE_MIN, Y_ANGLE_MAX), this.currentX, 0);
            var position = pivot;
            // Rotating the back-offset (0, 0, -d) puts the camera d units behind the pivot along
            // the rotated view direction.
            camObject.transform.position = position + rotation * negDistance;
            camObject.transform.LookAt(pivot);
        }

    }

}
