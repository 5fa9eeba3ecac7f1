/*
 * Renders the player's machine with a hidden camera into a small render texture and stores the
 * result as a PNG icon for each garage slot. After framework initialization, the camera is built
 * and handlers are attached. Center-of-mass updates move the camera to frame the current cubes and
 * take a snapshot when the garage slot has changed and has no icon. A successful save takes a
 * snapshot right away, and a bought robot gets one after 1.5 seconds. Every snapshot runs as a
 * coroutine: it enables the camera, waits two frame ends, reads the pixels if the slot is still
 * current, then disables the camera again.
 */
using System;
using System.Collections;
using System.IO;
using CustomClasses.Machine.Icons;
using Mothership;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Console = Utility.Console;
using Object = UnityEngine.Object;


namespace CustomClasses.Mothership
{
    public class EditorMachineSnapshot : IWaitForFrameworkInitialization
    {
        /// <summary>
        /// Near and far corners for the camera; PositionCamera blends between them by machine size.
        /// </summary>
        private readonly Vector3 CameraPositionMin = new Vector3(2, 0.9f, 2);
        private readonly Vector3 CameraPositionMax = new Vector3(11, 1.25f, 11);
        private const float CAM_OFFSET = 8f;

        [Inject(true)]
        IMachineMap machineMap { get; set; }
        [Inject(true)]
        EditorMassUtility massUtil { get; set; }
        [Inject(true)]
        AutoSaveController saver { get; set; }
        [Inject(true)]
        RobotShopController roboshopController { get; set; }
        [Inject(true)]
        MachineIconsDatabase database { get; set; }
        [Inject(true)]
        GaragePresenter garage { get; set; }

        Camera camera;
        Transform cameraTransform;
        GameObject cameraGameObject;
        /// <summary>
        /// Starts at 0, so a first update while slot 0 is current is not treated as a slot change.
        /// </summary>
        uint _previousGarageSlot;
        bool _takingDelayedSnapshot;

        bool IsBusy => _takingDelayedSnapshot;

        public void OnFrameworkInitialized()
        {
            BuildCamera();

            massUtil.OnCenterOfMassUpdated += HandleUpdateCOM;

            saver.OnRobotSaveSuccess += TakeSnapshot;

            // Bought robots get 1.5 seconds before the snapshot coroutine starts.
            roboshopController.OnBoughtRobotLoaded += (uint idx) =>
            {
                TakeSnapshotWithDelay(idx, 1.5f);
            };
        }

        void BuildCamera()
        {
            var go = new GameObject();
            cameraGameObject = go;
            cameraTransform = go.transform;

            camera = go.AddComponent<Camera>();

            cameraTransform.position = CameraPositionMax;

            camera.farClipPlane = 100f;
            camera.nearClipPlane = 0.02f;
            camera.fieldOfView = 45;
            // Only objects on the snapshot layer are drawn. The camera stays inactive until a
            // snapshot enables it.
            camera.cullingMask = GameLayers.MACHINE_SNAPSHOT;
            // 166x120 target with no depth buffer; its size also sets the icon size read back
            // later.
            camera.targetTexture = new RenderTexture(166, 120, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            cameraGameObject.SetActive(false);
        }

        void PositionCamera()
        {
            MachineScale.MachineScaleData data = MachineScale.PlayerData;

            // Each min starts at 255 and each max at 0, so the first cube sets both ends of every
            // axis.
            ushort minY = 255;
            ushort maxY = 0;

            ushort minX = 255;
            ushort maxX = 0;

            ushort minZ = 255;
            ushort maxZ = 0;

            var cubes = machineMap.GetAllInstantiatedCubes();

            if (cubes.Count == 0)
            {
                // With no cubes, the box collapses to the single cell (24, 9, 23) and the camera
                // frames that point.
                minX = 24;
                minY = 9;
                minZ = 23;
                maxX = 24;
                maxY = 9;
                maxZ = 23;
            }
            else
            {
                foreach (var cube in cubes)
                {
                    Byte3 pos = cube.gridPos;

                    if (pos.y < minY) minY = pos.y;
                    if (pos.y > maxY) maxY = pos.y;

                    if (pos.x < minX) minX = pos.x;
                    if (pos.x > maxX) maxX = pos.x;

                    if (pos.z < minZ) minZ = pos.z;
                    if (pos.z > maxZ) maxZ = pos.z;
                }
            }

            // The center of the grid bounding box, converted axis by axis to world units.
            float wX = GridScaleUtility.GridToWorldSingle((minX + maxX) / 2f, data);
            float wY = GridScaleUtility.GridToWorldSingle((minY + maxY) / 2f, data);
            float wZ = GridScaleUtility.GridToWorldSingle((minZ + maxZ) / 2f, data);

            // Extents use the highest grid coordinate, not the box width, so they measure from the
            // grid origin.
            float extentX = GridScaleUtility.GridToWorldSingle(maxX, data);
            float extentY = GridScaleUtility.GridToWorldSingle(maxY, data);
            float extentZ = GridScaleUtility.GridToWorldSingle(maxZ, data);

            // Size factor from the larger of the x and z reach. Example: maxX 47 gives 1, so the
            // camera starts at CameraPositionMax (11, 1.25, 11); maxZ 24 alone would give 0.5.
            float rangeZFactor = Mathf.Clamp01(maxZ / 48f);
            float rangeXFactor = Mathf.Clamp01(maxX / 47f);
            float xzFactor = Mathf.Max(rangeZFactor, rangeXFactor);

            Vector3 camPos = UnityEngine.Vector3.Lerp(CameraPositionMin, CameraPositionMax, xzFactor);

            // Pulls the camera in for small machines. Example: extentX 2 caps x at 2 × 1.0125 +
            // 4.2 = 6.225.
            camPos.x = Mathf.Min(camPos.x, extentX * 1.0125f + 4.2f);
            camPos.z = Mathf.Min(camPos.z, extentZ * 1.0125f + 4.33f);

            // Keeps the camera above the machine's center height, then caps it at 10.
            camPos.y = Mathf.Max(camPos.y, wY * 1.1f + 1.5f);
            if (camPos.y > 10f) camPos.y = 10f;

            cameraTransform.position = camPos;
            cameraTransform.LookAt(new Vector3(wX, wY, wZ + 0.1f));
        }

        void TakeSnapshotDirect(uint garageSlot)
        {
            try
            {
                // ValidateFolder runs before any write to basePath.
                string basePath = database.FolderPath;
                database.ValidateFolder();

                string fullpath = $"{basePath}/slot{garageSlot}.png";


                RenderTexture rt = camera.targetTexture;
                // ReadPixels copies from RenderTexture.active, so the target must be active here
                // and is cleared right after.
                RenderTexture.active = rt;

                // RGB24 drops alpha, so the PNG has no transparency.
                Texture2D texture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
                texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                RenderTexture.active = null;

                // A failed file write is only logged; the texture still goes to the database
                // below.
                try
                {
                    byte[] bytes = texture.EncodeToPNG();
                    File.WriteAllBytes(fullpath, bytes);
                }
                catch (Exception e)
                {
                    Console.LogError(new Exception($"Garage slot icon save failure on slot {garageSlot}", e));
                }

                database.SubmitIcon(garageSlot, texture, true);

                Debug.Log($"Saved slot {garageSlot} icon texture to {fullpath}");
            }
            catch (Exception e)
            {
                Console.LogError(e);
            }
        }

        /// <summary>
        /// Runs on every center-of-mass update. Camera errors are caught so the slot check below
        /// still happens.
        /// </summary>
        void HandleUpdateCOM(Vector3 centerOfMass, float totalMass)
        {
            try
            {
                PositionCamera();
            }
            catch (Exception e)
            {
                Console.LogError(e);
            }

            uint currentSlot = garage.currentGarageSlot;

            if (_previousGarageSlot != currentSlot)
            {
                // A snapshot is taken when there is no icon for the slot, or when its file is
                // reported missing.
                bool exists = database.HasIconOrFileExistsForSlot(currentSlot, out bool isMissingFile);

                if (!exists || isMissingFile)
                {
                    Console.Log("Garage slot changed, and the new slot doesn't have an icon created yet. Taking snapshot...");
                    TakeSnapshot(currentSlot);
                }

                // Recorded after the check, so each slot change triggers at most one snapshot.
                _previousGarageSlot = currentSlot;
            }
        }

        private void TakeSnapshot(uint garageSlot)
        {
            // Starts the coroutine at once; it still waits two frame ends before reading.
            TaskRunner.Instance.Run(DelayedTakeSnapshotTask(garageSlot));
        }

        private void TakeSnapshotWithDelay(uint garageSlot, float delay)
        {
            TaskRunner.Instance.RunWithDelay(DelayedTakeSnapshotTask(garageSlot), delay);
        }

        IEnumerator DelayedTakeSnapshotTask(uint slot)
        {
            _takingDelayedSnapshot = true;

            cameraGameObject.SetActive(true);
            // The two frame ends give the newly enabled camera a chance to render into its target
            // before the pixels are read.
            yield return WaitCache.WaitForEndOfFrame();
            yield return WaitCache.WaitForEndOfFrame();

            // Skipped if the garage slot changed during the wait, so the current render is never
            // saved under a different slot.
            if (slot == garage.currentGarageSlot)
            {
                TakeSnapshotDirect(slot);
            }

            cameraGameObject.SetActive(false);

            _takingDelayedSnapshot = false;
        }
    }
}
