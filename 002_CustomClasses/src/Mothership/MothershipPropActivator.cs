/*
 * Switches the mothership scene props between the hub, garage and robot shop views and moves the
 * preview camera. The active-prop fields start as the normal props. UseLargeMothership repoints
 * them to the mega variants, so every later switch acts on whichever set is current. Garage and
 * robot shop register this component after injection, and they call its switch and leave methods.
 * Leaving one screen restores the hub only if the other screen is not showing.
 */
using Mothership;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public sealed class MothershipPropActivator : MonoBehaviour, IInitialize
    {
        /// <summary>
        /// A fixed camera target used for grids wider than 33 cells.
        /// </summary>
        static public Vector3 MegashipCameraTarget = new Vector3(4.93f, 1f, 5.2f);

        public int numberDigits = 2;
        public GameObject[] mothershipProp;
        public GameObject leaderboardView;
        public GameObject garageProp;
        public GameObject robotShopProp;
        public GameObject[] megaShipProp;
        public GameObject megaLeaderboardView;
        public GameObject megaGarageProp;
        public GameObject megaRobotShopProp;
        public Transform cameraTarget;
        public UILabel[] BayNumberLabels;
        public UILabel[] RobotNameLabels;

        private string _bayStringFormat;
        /// <summary>
        /// These point at the normal or mega props and are what the switch methods toggle.
        /// </summary>
        private GameObject[] _activeMothershipProp;
        private GameObject _activeGarageProp;
        private GameObject _activeRobotShopProp;
        private bool _positionInitiated;

        [Inject]
        internal GaragePresenter garage { private get; set; }
        [Inject]
        internal RobotShopController robotShop { private get; set; }
        [Inject]
        internal CameraPreview cameraController { private get; set; }
        [Inject]
        internal AvatarHiderController avatarHider { private get; set; }
        [Inject]
        internal MothershipSelector mothershipSelector { private get; set; }
        [Inject]
        internal IMachineMap machineMap { private get; set; }

        void Awake()
        {
            _activeMothershipProp = mothershipProp;
            _activeGarageProp = garageProp;
            _activeRobotShopProp = robotShopProp;
            CheckActiveGarageProp();
        }

        void Start()
        {
            // Builds a standard numeric format such as "D2", which pads the bay number with zeros.
            _bayStringFormat = "D" + numberDigits;
        }

        private void CheckActiveGarageProp()
        {
            // With the config flag off, the garage prop is switched on first, because
            // GetComponentsInChildren skips inactive objects by default. Then every object without
            // a ParticleSystem is hidden, the root included, and the prop is switched off again.
            if (!Config.Current.Mothership.OriginalGarageSelectorBackgroundBox)
            {
                _activeGarageProp.SetActive(true);
                foreach (var transform in _activeGarageProp.GetComponentsInChildren<Transform>())
                {
                    if (transform != null && transform.GetComponent<ParticleSystem>() == null)
                    {
                        transform.gameObject.SetActive(false);
                    }
                }
                _activeGarageProp.SetActive(false);
            }
        }

        public void OnDependenciesInjected()
        {
            garage.garagePropActivator = this;
            robotShop.propView = this;

            // The mega props start hidden and are shown only by UseLargeMothership.
            for (int i = 0; i < megaShipProp.Length; i++)
                megaShipProp[i].SetActive(false);

            mothershipSelector.AddOnUseLargeMothership(UseLargeMothership);

            // Screens found by exact name are moved to the transparent FX layer. FindObjectsOfType
            // returns only active objects.
            foreach (var transform in FindObjectsOfType<Transform>())
                if (transform.gameObject.name == "DropShip_screens" ||
                    transform.gameObject.name == "MainScreen" ||
                    transform.gameObject.name == "ConsoleScreen")
                    transform.gameObject.layer = GameLayers.TRANSPARENT_FX;
        }

        private void OnDestroy()
        {
            if (mothershipSelector != null)
            {
                mothershipSelector.RemoveOnUseLargeMothership(UseLargeMothership);
            }
        }

        private void UseLargeMothership(uint mothershipSize)
        {
            // Only megaShipProp and megaGarageProp are null-checked, yet the mega leaderboard and
            // robot shop props are used too.
            if (megaShipProp != null && megaGarageProp != null)
            {
                //swap the mothership tables and leaderboard (but not the background - this stays in the corner!)
                if (mothershipProp[0].activeSelf)
                {
                    for (int i = 0; i < mothershipProp.Length; i++)
                        mothershipProp[i].SetActive(false);
                    leaderboardView.SetActive(false);

                    for (int i = 0; i < megaShipProp.Length; i++)
                        megaShipProp[i].SetActive(true);
                    megaLeaderboardView.SetActive(true);
                }

                //swap the garage
                if (garageProp.activeSelf)
                {
                    garageProp.SetActive(false);
                    megaGarageProp.SetActive(true);
                }

                if (robotShopProp.activeSelf)
                {
                    robotShopProp.SetActive(false);
                    megaRobotShopProp.SetActive(true);
                }

                // Every later show and hide now acts on the mega props.
                _activeMothershipProp = megaShipProp;
                _activeGarageProp = megaGarageProp;
                _activeRobotShopProp = megaRobotShopProp;
                CheckActiveGarageProp();
            }
        }

        public void SwitchToGarageProp()
        {
            // The camera target and minimum height are set on the first garage visit only and kept
            // after that.
            if (!_positionInitiated)
            {
                var pos = machineMap.GridSize().x > 33
                              ? MegashipCameraTarget
                              : cameraTarget.position;
                cameraController.SetMinY(pos.y);
                cameraController.SetTarget(pos);
                _positionInitiated = true;
            }
            
            cameraController.OnActivate();

            // With the flag on, the garage replaces the hub and robot shop props. With it off, the
            // garage is shown alongside the hub props.
            if (Config.Current.Mothership.OriginalGarageSelectorBackgroundBox)
            {
                _activeGarageProp.SetActive(true);
                _activeRobotShopProp.SetActive(false);
                for (int i = 0; i < _activeMothershipProp.Length; i++)
                    _activeMothershipProp[i].SetActive(false);
            }
            else
            {
                _activeGarageProp.SetActive(true);
                for (int i = 0; i < _activeMothershipProp.Length; i++)
                    _activeMothershipProp[i].SetActive(true);
            }
            garage.ChangedGarageScreen();
            avatarHider.HideAvatar();
        }

        public void SwitchToRobotShopProp()
        {
            cameraController.SetTarget(cameraTarget.position);

            // The robot shop hides the hub and garage props and always targets cameraTarget, even
            // on large grids.
            for (int i = 0; i < _activeMothershipProp.Length; i++)
                _activeMothershipProp[i].SetActive(false);

            _activeGarageProp.SetActive(false);
            _activeRobotShopProp.SetActive(true);

            garage.ChangedGarageScreen();
            avatarHider.HideAvatar();
        }

        public void OnLeaveGarageScreen()
        {
            _activeGarageProp.SetActive(false);

            // The camera and hub props are restored only when the robot shop is not still showing.
            if (!_activeRobotShopProp.activeSelf)
            {
                Camera.main.transform.localPosition = Vector3.zero;

                for (int i = 0; i < _activeMothershipProp.Length; i++)
                    _activeMothershipProp[i].SetActive(true);

                avatarHider.ShowAvatar();
            }

            garage.ChangedGarageScreen();
        }

        public void OnLeaveRobotShopScreen()
        {
            _activeRobotShopProp.SetActive(false);

            // This mirrors OnLeaveGarageScreen: the hub is restored only when the garage is not
            // showing.
            if (!_activeGarageProp.activeSelf)
            {
                Camera.main.transform.localPosition = Vector3.zero;

                for (int i = 0; i < _activeMothershipProp.Length; i++)
                    _activeMothershipProp[i].SetActive(true);

                avatarHider.ShowAvatar();
            }

            garage.ChangedGarageScreen();
        }

        public void HideMothershipProps()
        {
            for (int i = 0; i < _activeMothershipProp.Length; i++)
                _activeMothershipProp[i].SetActive(false);
        }

        public void SetGarageNameAndBay(string robotName, uint garageId)
        {
            foreach (var label in RobotNameLabels) label.text = robotName;
            // The bay is shown one-based and zero-padded, so garageId 0 with numberDigits 2 gives
            // "BAY 01".
            foreach (var label in BayNumberLabels) label.text = "BAY " + (garageId + 1).ToString(_bayStringFormat);
        }

        public void SetRobotName(string robotName, string tier)
        {
            foreach (var label in RobotNameLabels) label.text = robotName;
            // PadLeft pads with spaces, not zeros, so tier "3" with numberDigits 2 gives "TIER
            // 3".
            foreach (var label in BayNumberLabels) label.text = "TIER " + tier.PadLeft(numberDigits);
        }

        public bool IsMothershipActive()
        {
            // The first active prop's state stands for the whole set.
            return _activeMothershipProp[0].activeSelf;
        }
    }
}
