/*
 * Recolours cubes on the machine by swapping each one for the cube type that has the same cube_
 * flag tag but the held cube's colour or sort tag. The brush path runs on raycast updates while
 * the place button is held, and repaints the hit cube and, in mirror mode, its mirrored cell. The
 * bucket path starts after the paint bucket button has been held for the charge time, and repaints
 * every matching cube through a coroutine. Both paths share CubePaintChecker, the cached maps from
 * CorrelateCubeIDToCubeID and CheckCubeAndCpuCount, and each records one grouped undo action.
 * _bucketFillRunning blocks both paths during a fill.
 */
using Framework;
using Framework.Tick;
using Mothership;
using Svelto.DataStructures;
using Svelto.IoC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.UI.Mothership;

namespace CustomClasses.Mothership
{
    /// <summary>
    /// This class is responsible for specific tool-based stuff for painting.
    /// </summary>
    public class CubePaintTool : ITickable, IInitialize
    {
        //Lookup dictionaries
        private Dictionary<CubeTypeID, CubeTypeID> replacedCubeIDToHeldCubeID = new Dictionary<CubeTypeID, CubeTypeID>();
        /// <summary>
        /// replacedCubeIDToHeldCubeID maps a type on the machine to the held-colour type with the
        /// same cube_ tag, and this map is its inverse. CheckCubeAndCpuCount uses the inverse to
        /// find the replaced type for a held type. Both maps are cleared and rebuilt together.
        /// </summary>
        private Dictionary<CubeTypeID, CubeTypeID> heldCubeIDToReplacedCubeID = new Dictionary<CubeTypeID, CubeTypeID>();
        //Mirror mode tools
        private Dictionary<CubeTypeID, CubeTypeID> mirrorReplacedCubeIDToHeldCubeID = new Dictionary<CubeTypeID, CubeTypeID>();
        /// <summary>
        /// Separate maps for the mirrored cell, whose cube can have a different colour from the hit
        /// cube and so needs its own pairing.
        /// </summary>
        private Dictionary<CubeTypeID, CubeTypeID> mirrorHeldCubeIDToReplacedCubeID = new Dictionary<CubeTypeID, CubeTypeID>();
        //Previous stuff to help check if anything changed
        private string _previousReplacedCubeTag = "";
        /// <summary>
        /// These tag pairs are the cache key for CorrelateCubeIDToCubeID: while they match, the
        /// maps are reused unchanged.
        /// </summary>
        private string _previousHeldCubeTag = "";
        private string _mirrorPreviousReplacedCubeTag = "";
        private string _mirrorPreviousHeldCubeTag = "";
        /// <summary>
        /// MaxValue means no cell has been brushed in the current stroke.
        /// </summary>
        private Byte3 _previousGridPos = Byte3.MaxValue;

        /// <summary>
        /// While true, Tick and PaintBrushColour return at once and BucketFillColour will not start
        /// another fill.
        /// </summary>
        private bool _bucketFillRunning = false;
        public bool IsBucketFillRunning => _bucketFillRunning;

        private bool _activatePaintBrush = false;

        private bool _bucketFillChargingUp = false;
        /// <summary>
        /// Seconds the paint bucket button has been held on a cube, compared in Tick against the
        /// configured charge-up time.
        /// </summary>
        private float _bucketFillChargeUpHoldTime = 0f;

        public const float CUBE_PAINT_SOUND_PITCH = 1.6f; //I think this sounds good

        //Injections
        [Inject(true)] internal PaintMode paintMode { private get; set; }
        [Inject(true)] internal ICubeCatalog cubeCatalog { private get; set; }
        [Inject(true)] internal CubeTagManager cubeTagManager { private get; set; }
        [Inject(true)] internal CubeRaycastInfo raycastInfo { private get; set; }
        [Inject(true)] internal ICubeHolder cubeHolder { private get; set; }
        [Inject(true)] internal IMachineBuilder machineBuilder { private get; set; }
        [Inject(true)] internal IMachineMap machineMap { private get; set; }
        [Inject(true)] internal ICubeInventory cubeInventory { private get; set; }
        [Inject(true)] internal ICPUPower cpuPower { private get; set; }
        [Inject(true)] internal HintSystemController hintSystem { private get; set; }
        [Inject(true)] internal MirrorMode mirrorMode { private get; set; }
        [Inject(true)] internal UndoController undoController { private get; set; }
        [Inject(true)] internal MissingCubesErrorScreenController missingCubesError { private get; set; }

        /// <summary>
        /// Reused buffer that is cleared on every CheckCubeAndCpuCount call, filled only for the
        /// bucket fill and then handed to the missing cubes window.
        /// </summary>
        private readonly Dictionary<CubeTypeID, int> _missingCubesDictionary = new Dictionary<CubeTypeID, int>();

        private void BucketFillColour()
        {
            //Check again
            if (_bucketFillRunning)
                return;

            if (raycastInfo.hitCube == null)
            {
                Utility.Console.LogError("Player is not looking at a cube");
                return;
            }

            //Stop charging up
            _bucketFillChargingUp = false;
            _bucketFillChargeUpHoldTime = 0f;
            // The charge-up ends before any check runs, so a fill that fails below still clears
            // the charge indicator and needs a fresh hold to retry.
            paintMode.onBucketFillChargeUpEnd?.Invoke();

            //Store previous replace cubeID & heldCubeID
            CubeTypeID heldCubeID = cubeHolder.selectedCubeID, replacedCubeID = 0;

            //Tags
            string heldCubeTag = "", replacedCubeTag = "";

            //Find replaced cubeTypeID, in our case CubeTypeID is the same as raycastInfo.hitCube.persistentCubeData.cubeType
            replacedCubeID = raycastInfo.hitCube.persistentCubeData.cubeType;

            //Main check
            if (!CubePaintChecker(ref heldCubeID, ref heldCubeTag, ref replacedCubeID, ref replacedCubeTag))
                return;

            //Correlate CubeIDs
            CorrelateCubeIDToCubeID(ref heldCubeTag, ref replacedCubeTag, ref _previousHeldCubeTag, ref _previousReplacedCubeTag,
                ref replacedCubeIDToHeldCubeID, ref heldCubeIDToReplacedCubeID);

            //Lookup all cubes that match replacedCubeTypeID
            List<InstantiatedCube> cubesToReplace = machineMap.GetAllInstantiatedCubes().Where(x => replacedCubeIDToHeldCubeID.ContainsKey(x.CubeType)).ToList();

            //Check there are cubes to replace
            if (!cubesToReplace.Any())
            {
                // The list holds every cube on the machine whose type is a key of the
                // replaced-to-held map, not only the hit cube. If no pairs were found or no such
                // cubes exist, the fill stops here with the NotEnoughCpu hint.
                hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NotEnoughCpu);
                return;
            }

            //Overall Check
            if (!CheckCubeAndCpuCount(ref cubesToReplace, ref replacedCubeIDToHeldCubeID, ref heldCubeIDToReplacedCubeID, true))
                return;

            //Sort all cubesToReplace by their distance from hit.point (our cube center)
            List<InstantiatedCube> sortedCubesToReplace = cubesToReplace.OrderBy(cube =>
                Vector3.Distance(new Vector3(cube.gridPos.x, cube.gridPos.y, cube.gridPos.z), raycastInfo.hit.point * 5)
            ).ToList();

            //Play sound effect
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, CUBE_PAINT_SOUND_PITCH);

            // Cubes are sorted by the distance between their grid position and five times the hit
            // point, and are replaced in that order. The coroutine spreads the work over the
            // configured animation time.
            TaskRunner.Instance.Run(ReplaceColoursOverTime(sortedCubesToReplace, replacedCubeIDToHeldCubeID, heldCubeID, replacedCubeID, Config.Current.Mothership.PaintModeBucketFillAnimationTime));
        }

        /// <summary>
        /// Replaces the cubes one by one and yields between batches, so the fill is animated over
        /// several frames. The running flag and the undo obstructor are held for the whole run. All
        /// per-cube undo actions become one RevertMultiAction, so a single undo reverts the entire
        /// fill.
        /// </summary>
        private IEnumerator ReplaceColoursOverTime(List<InstantiatedCube> cubesToReplace, Dictionary<CubeTypeID, CubeTypeID> replacedCubeIDToHeldCubeID, CubeTypeID heldCubeID, CubeTypeID replacedCubeID, float totalDuration)
        {
            if (cubesToReplace == null)
                yield break;
            // Null or empty input exits before the running flag or the obstructor is set, so there
            // is nothing to reset.
            if (cubesToReplace.Count == 0)
                yield break;

            _bucketFillRunning = true;
            undoController.AddObstructor();

            List<UndoController.UndoAction> undoActions = new List<UndoController.UndoAction>();

            //Create a local copy just in case
            List<InstantiatedCube> localCubesList = new List<InstantiatedCube>(cubesToReplace);

            //Snapshot, in case during the coroutine we somehow change the dictionary
            Dictionary<CubeTypeID, CubeTypeID> snapshotReplacedCubeIDToHeldCubeID = new Dictionary<CubeTypeID, CubeTypeID>(replacedCubeIDToHeldCubeID);

            float perCubeWaitTime = totalDuration / cubesToReplace.Count;
            // The batch size comes from a 0.1 second minimum wait. Example: 1 second over 25 cubes
            // gives a perCubeWaitTime of 0.04, and 0.1 / 0.04 = 2.5 rounds up to 3. The wait
            // triggers once currentCount exceeds 3, so it pauses 0.1 seconds after every fourth
            // cube, six pauses in all.
            int countForMinimumTimeReached = Mathf.CeilToInt(0.1f / perCubeWaitTime);
            int currentCount = 0;

            foreach (var cube in localCubesList)
            {
                machineBuilder.RemoveCube(cube);

                // The heldCubeID argument is overwritten here with the snapshot's entry for this
                // cube's type. Each cube was selected because its type is a key of that map.
                snapshotReplacedCubeIDToHeldCubeID.TryGetValue(cube.CubeType, out heldCubeID);

                machineBuilder.PlaceCubeDirect(cube.gridPos, cube.mothershipUndoData.cubeUpDirection, heldCubeID, cube.mothershipUndoData.cubeRotationAmount);

                //Undo data preservation
                undoActions.Add(new UndoController.RevertCubePlacementAction(cube.gridPos, machineBuilder, machineMap));
                // Each cube gets two undo entries: one reverts the new placement, and one restores
                // the removed cube with its original type and orientation data.
                undoActions.Add(new UndoController.RevertCubeRemovalAction(cube.gridPos, cube.CubeType, cube.mothershipUndoData, machineBuilder, machineMap, cubeInventory, hintSystem));

                currentCount++;

                if (currentCount > countForMinimumTimeReached)
                {
                    currentCount = 0;
                    yield return WaitCache.GetWait(0.1f);
                }
            }

            _bucketFillRunning = false;

            if (undoActions.Count > 0)
                undoController.RecordAction(new UndoController.RevertMultiAction(undoActions));

            undoController.RemoveObstructor();
        }

        /// <summary>
        /// The brush path, called from raycastInfo.OnInfoUpdated. While Tick has the brush active,
        /// it paints each newly hit cell once, plus the mirrored cell in mirror mode. Each cell
        /// uses its own tag pair and maps and is checked for inventory and CPU. The placements are
        /// recorded as one undo action.
        /// </summary>
        private void PaintBrushColour()
        {
            //Stop
            if (!_activatePaintBrush)
                return;

            if (_bucketFillRunning)
                return;

            //Store previous replace cubeID & heldCubeID
            CubeTypeID heldCubeID = cubeHolder.selectedCubeID, replacedCubeID = 0;
            CubeTypeID mirrorHeldCubeID = cubeHolder.selectedCubeID, mirrorReplacedCubeID = 0;
            //Tags
            string heldCubeTag = "", replacedCubeTag = "";
            string mirrorHeldCubeTag = "", mirrorReplacedCubeTag = "";
            //Initialise dump struct
            Byte3 mirroredGridPos = new Byte3();
            //List of gridPos to replace
            List<Byte3> gridPossToReplace = new List<Byte3>();

            //Check if cube selected was different from last
            if (raycastInfo.hitCube == null || _previousGridPos == raycastInfo.hitCube.gridPos)
                return;

            //Convert to CubeTypeID
            replacedCubeID = raycastInfo.hitCube.persistentCubeData.cubeType;

            //Update prev gridPos
            _previousGridPos = raycastInfo.hitCube.gridPos;

            //Main check
            if (!CubePaintChecker(ref heldCubeID, ref heldCubeTag, ref replacedCubeID, ref replacedCubeTag))
                return;

            //Correlate CubeIDs
            CorrelateCubeIDToCubeID(ref heldCubeTag, ref replacedCubeTag, ref _previousHeldCubeTag, ref _previousReplacedCubeTag,
                ref replacedCubeIDToHeldCubeID, ref heldCubeIDToReplacedCubeID);

            //Add regular cube gridPos
            gridPossToReplace.Add(_previousGridPos);

            //Check for Mirror Mode
            if (MirrorModeData.Enabled)
            {
                int cubePaintOffset = MirrorModeData.centerOffset;
                int factoryLineCount = MirrorModeData.fullLineOffset;

                //Don't mirror the same cube if its in the center!
                if (!IsCentreGridPosition(_previousGridPos, factoryLineCount, cubePaintOffset))
                {
                    //Mirror gridPos
                    mirroredGridPos = GetMirroredGridPosition(_previousGridPos, factoryLineCount, cubePaintOffset);

                    //Set mirrorReplacedCubeID to the one at the grid pos we're mirroring to
                    MachineCell nullableMirrorCell = machineMap.GetCellAt(mirroredGridPos);
                    // The mirrored position may be empty. Then only the hit cell is painted, and
                    // mirrorReplacedCubeID stays 0, which skips the mirror checks and placement
                    // below. If the mirrored cube exists but fails CubePaintChecker, the whole
                    // stroke is dropped, hit cell included.
                    if (nullableMirrorCell != null)
                    {
                        mirrorReplacedCubeID = nullableMirrorCell.info.CubeType;
                        //Add mirror cube gridPos
                        gridPossToReplace.Add(mirroredGridPos);

                        //Main check
                        if (!CubePaintChecker(ref mirrorHeldCubeID, ref mirrorHeldCubeTag, ref mirrorReplacedCubeID, ref mirrorReplacedCubeTag))
                            return;

                        //Correlate CubeIDs
                        CorrelateCubeIDToCubeID(ref mirrorHeldCubeTag, ref mirrorReplacedCubeTag, ref _mirrorPreviousHeldCubeTag, ref _mirrorPreviousReplacedCubeTag,
                            ref mirrorReplacedCubeIDToHeldCubeID, ref mirrorHeldCubeIDToReplacedCubeID);
                    }
                }
            }

            //Play sound effect
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, CUBE_PAINT_SOUND_PITCH);

            //Get instantiated cubes matching the gridPos
            List<InstantiatedCube> sourceCubes = new List<InstantiatedCube>();
            // Both positions are known to hold cells: the first is the hit cube's, and the
            // mirrored one was added only after GetCellAt returned a cell.
            foreach (Byte3 sourcePos in gridPossToReplace)
                sourceCubes.Add(machineMap.GetCellAt(sourcePos).info);

            //Main Dictionary check
            if (!CheckCubeAndCpuCount(ref sourceCubes, ref replacedCubeIDToHeldCubeID, ref heldCubeIDToReplacedCubeID, false))
                return;

            //Main Dictionary check for Mirror mode
            if (MirrorModeData.Enabled && mirrorReplacedCubeID != 0)
                if (!CheckCubeAndCpuCount(ref sourceCubes, ref mirrorReplacedCubeIDToHeldCubeID, ref mirrorHeldCubeIDToReplacedCubeID, false))
                    return;

            undoController.AddObstructor();
            List<UndoController.UndoAction> undoActions = new List<UndoController.UndoAction>();

            // An exception during placement is caught and logged, so the RemoveObstructor call
            // after the block always runs.
            try
            {
                //If all checks are satisfied, place the cubes!
                foreach (var sourceCube in sourceCubes)
                {

                    //Mirror
                    if (MirrorModeData.Enabled && mirrorReplacedCubeID != 0 && sourceCube.gridPos == mirroredGridPos)
                        TryPlaceSingleCube(sourceCube, mirrorHeldCubeID, ref mirrorReplacedCubeIDToHeldCubeID, ref undoActions);
                    else //Normal
                        TryPlaceSingleCube(sourceCube, heldCubeID, ref replacedCubeIDToHeldCubeID, ref undoActions);
                }

                if (undoActions.Count > 0)
                    undoController.RecordAction(new UndoController.RevertMultiAction(undoActions));
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }

            undoController.RemoveObstructor();
        }
        /// <summary>
        /// Swaps one cube for its paired type from the given map; the incoming heldCubeID is
        /// overwritten by the lookup. It shows a hint and returns when the type has no pair or none
        /// of the paired type are left. It skips a cube that is already the paired type without a
        /// hint, and adds no undo entry for it.
        /// </summary>
        private void TryPlaceSingleCube(InstantiatedCube replaceCube, CubeTypeID heldCubeID, ref Dictionary<CubeTypeID, CubeTypeID> replacedCubeIDToHeldCubeID, ref List<UndoController.UndoAction> undoActions)
        {
            if (!replacedCubeIDToHeldCubeID.TryGetValue(replaceCube.CubeType, out heldCubeID))
            {
                hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NoCubesToReplace);
                return;
            }

            //Quantity checker
            if (cubeInventory.GetCubeLeftCount(heldCubeID) == 0)
            {
                hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NoneLeft);
                return;
            }

            //Skip if colour is same
            if (replaceCube.CubeType == heldCubeID)
                return;

            //All checks passed
            machineBuilder.RemoveCube(replaceCube);

            // The new cube reuses the old cube's up direction and rotation, so its orientation is
            // kept.
            machineBuilder.PlaceCubeDirect(replaceCube.gridPos, replaceCube.mothershipUndoData.cubeUpDirection, heldCubeID, replaceCube.mothershipUndoData.cubeRotationAmount);

            //Undo data preservation
            undoActions.Add(new UndoController.RevertCubePlacementAction(replaceCube.gridPos, machineBuilder, machineMap));
            undoActions.Add(new UndoController.RevertCubeRemovalAction(replaceCube.gridPos, replaceCube.CubeType, replaceCube.mothershipUndoData, machineBuilder, machineMap, cubeInventory, hintSystem));
        }

        #region Misc Methods
        /// <summary>
        /// Requires both types to have a cube_ flag tag and shows the NotChassis hint otherwise. On
        /// success each tag string becomes the type's colour_ tag, or its sort_ tag when it has no
        /// colour_ tag. CorrelateCubeIDToCubeID pairs on these tags. The IDs are not changed.
        /// </summary>
        private bool CubePaintChecker(ref CubeTypeID heldCubeID, ref string heldCubeTag, ref CubeTypeID replacedCubeID, ref string replacedCubeTag)
        {
            //Checking if the colours both exist, otherwise they're not dealing w/ typical chassis and should return
            replacedCubeTag = cubeTagManager.GetFlagTag(replacedCubeID, "cube_");
            heldCubeTag = cubeTagManager.GetFlagTag(heldCubeID, "cube_");
            if (heldCubeTag == null || replacedCubeTag == null)
            {
                hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NotChassis);
                return false;
            }

            //Tags
            heldCubeTag = cubeTagManager.GetFlagTag(heldCubeID, "colour_");
            replacedCubeTag = cubeTagManager.GetFlagTag(replacedCubeID, "colour_");

            if (heldCubeTag == null)
                heldCubeTag = cubeTagManager.GetFlagTag(heldCubeID, "sort_");
            if (replacedCubeTag == null)
                replacedCubeTag = cubeTagManager.GetFlagTag(replacedCubeID, "sort_");

            return true;
        }

        /// <summary>
        /// Rebuilds the replaced-to-held map and its inverse from two tag groups. For each type
        /// with the held tag, the first remaining type with the replaced tag and the same cube_ tag
        /// becomes its pair. Matched replaced types are removed, so each pairs at most once, and
        /// held types with no match get no entry.
        /// </summary>
        private void CorrelateCubeIDToCubeID(ref string heldCubeTag, ref string replacedCubeTag, ref string previousHeldCubeTag, ref string previousReplacedCubeTag, ref Dictionary<CubeTypeID, CubeTypeID> replacedCubeIDToHeldCubeID, ref Dictionary<CubeTypeID, CubeTypeID> heldCubeIDToReplacedCubeID)
        {
            //Only runs the EXPENSIVE GetFlagTag once per tag, preventing redundancy

            //If tags have changed, then we update our dictionaries
            if ((previousHeldCubeTag == heldCubeTag) && (previousReplacedCubeTag == replacedCubeTag))
                return;

            //Update prev tags
            previousHeldCubeTag = heldCubeTag;
            // The cache is updated before the rebuild, so a later call with the same tags reuses
            // these maps.
            previousReplacedCubeTag = replacedCubeTag;


            //Dictionary of cubeTag to list<CubeTypeID>
            Dictionary<string, List<CubeTypeID>> cubeTagToCubeTypeIDs = new Dictionary<string, List<CubeTypeID>>();

            //Clear dictionaries first!
            replacedCubeIDToHeldCubeID.Clear();
            heldCubeIDToReplacedCubeID.Clear();

            FasterList<CubeTypeID> heldCubeIDs = cubeTagManager.GetCubeTypeIDsWithTagExact(heldCubeTag);
            FasterList<CubeTypeID> replacedCubeIDs = cubeTagManager.GetCubeTypeIDsWithTagExact(replacedCubeTag);

            //0.016 Main offender... no way to change this
            foreach (var heldCubeID in heldCubeIDs)
            {
                List<CubeTypeID> tagAndCubeTypeIDs = new List<CubeTypeID>();
                heldCubeTag = cubeTagManager.GetFlagTag(heldCubeID, "cube_");
                tagAndCubeTypeIDs.Add(heldCubeID);

                bool tagExists = false;

                foreach (var replacedCubeID in replacedCubeIDs)
                {
                    //Is different from heldCubeTag but the cube_ flag should be the same
                    if (heldCubeTag == cubeTagManager.GetFlagTag(replacedCubeID, "cube_"))
                    {
                        tagAndCubeTypeIDs.Add(replacedCubeID);
                        // The removal inside the foreach is followed at once by break, so
                        // enumeration does not go on over the changed list.
                        replacedCubeIDs.Remove(replacedCubeID);
                        tagExists = true;
                        break;
                    }
                }

                if (tagExists)
                    cubeTagToCubeTypeIDs.Add(cubeTagManager.GetFlagTag((CubeTypeID)heldCubeID.ID, "cube_"), tagAndCubeTypeIDs);
            }

            // Each stored list holds the held ID at index 0 and its replaced partner at index 1.
            // Index 1 keys the first map and index 0 keys the second.
            foreach (var tagTypes in cubeTagToCubeTypeIDs)
            {
                List<CubeTypeID> internalStorage = tagTypes.Value;

                //Add to dictionaries
                replacedCubeIDToHeldCubeID.Add(internalStorage[1], internalStorage[0]);
                heldCubeIDToReplacedCubeID.Add(internalStorage[0], internalStorage[1]);
            }
        }

        /// <summary>
        /// Counts how many of the given cubes would change to each held type. It then requires
        /// enough inventory and a CPU total that stays within 0 and MaxCPU. The flag picks the
        /// failure report: the missing cubes window for the bucket fill, or a NoneLeft hint for the
        /// brush. Cubes whose type is not in the map are not counted.
        /// </summary>
        private bool CheckCubeAndCpuCount(ref List<InstantiatedCube> cubesToReplace, ref Dictionary<CubeTypeID, CubeTypeID> replacedCubeIDToHeldCubeID, ref Dictionary<CubeTypeID, CubeTypeID> heldCubeIDToReplacedCubeID, bool showErrorWindowIfNotEnoughCubes)
        {
            //Look for amount of cubes to replace
            Dictionary<CubeTypeID, int> cubeAmountsToReplace = new Dictionary<CubeTypeID, int>();
            foreach (var cube in cubesToReplace)
            {
                //Get cubeTypeID
                if (replacedCubeIDToHeldCubeID.TryGetValue(cube.CubeType, out var cubeTypeID))
                {
                    //Increment count for this cube type
                    if (cubeAmountsToReplace.TryGetValue(cubeTypeID, out var count))
                        cubeAmountsToReplace[cubeTypeID] = count + 1;
                    else
                        cubeAmountsToReplace[cubeTypeID] = 1;
                }
            }

            //Prepare missing cubes dictionary
            _missingCubesDictionary.Clear();

            bool quantityIsValid = true;

            //Check inventory
            foreach (var cubeType in cubeAmountsToReplace)
            {
                //Check that cubes exist in inventory
                if (!replacedCubeIDToHeldCubeID.ContainsKey(cubeType.Key))
                {
                    // Inventory is checked only for held types that are not themselves keys of the
                    // replaced-to-held map.
                    uint invRemaining = cubeInventory.GetCubeLeftCount(cubeType.Key);

                    // Example: 5 cubes needed with 3 left fails, and 2 is recorded as missing when
                    // the window flag is set.
                    if ((uint)cubeType.Value > invRemaining)
                    {
                        quantityIsValid = false;

                        //Add to missing cubes
                        if (showErrorWindowIfNotEnoughCubes)
                            _missingCubesDictionary[cubeType.Key] = cubeType.Value - (int)invRemaining;
                    }
                }
            }

            //Just Error if not enough
            if (!quantityIsValid)
            {
                if (showErrorWindowIfNotEnoughCubes)
                {
                    if (_missingCubesDictionary.Count > 0)
                        missingCubesError.ShowWindow("BUCKET FILL FAILURE", _missingCubesDictionary);
                }
                else
                {
                    hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NoneLeft);
                }

                return false;
            }

            //Check CPU
            int cpuChange = 0;

            foreach (var cubeType in cubeAmountsToReplace)
            {
                CubeTypeData t1 = cubeCatalog.CubeTypeDataOf(cubeType.Key);
                // cubeType.Key is a held type, so the inverse map gives the type it replaces.
                CubeTypeData t2 = cubeCatalog.CubeTypeDataOf(heldCubeIDToReplacedCubeID[cubeType.Key]);

                // The change is held CPU minus replaced CPU, times the count. Example: 4 cubes
                // rated 3 replacing cubes rated 1 add (3 - 1) * 4 = 8 to UsedCPU. Painting to a
                // cheaper type makes the change negative.
                cpuChange += ((int)t1.cubeData.cpuRating - (int)t2.cubeData.cpuRating) * cubeType.Value;
            }

            //Now conditions are met to allow painting to be done
            if (cpuPower.MaxCPU < cpuPower.UsedCPU + cpuChange || cpuPower.UsedCPU + cpuChange < 0)
            {
                // UsedCPU plus the change must stay within 0 and MaxCPU inclusive; otherwise the
                // NotEnoughCpu hint is shown.
                hintSystem.ConditionCompleted(HintType.AttemptPaintCube_NotEnoughCpu);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the full-line offset is 0 and x equals the centre line. That is
        /// the one cell GetMirroredGridPosition maps onto itself, and the caller skips mirroring
        /// it.
        /// </summary>
        private bool IsCentreGridPosition(Byte3 cubeGridPos, int fullLineWidthOffset, int centreLineOffset)
        {
            if (fullLineWidthOffset != 0)
                return false;

            int centreLine = GetCentreLine(centreLineOffset);

            return centreLine == cubeGridPos.x;
        }

        private int GetCentreLine(int centreLineOffset)
        {
            // Half the grid's x size plus the offset. Example: a width of 64 with offset 0 gives
            // column 32.
            return machineMap.GridSize().x / 2 + centreLineOffset;
        }

        private Byte3 GetMirroredGridPosition(Byte3 gridPos, int fullLineWidthOffset, int centreLineOffset)
        {
            int centreLine = GetCentreLine(centreLineOffset);
            // Reflects x across the centre line and adds the full-line offset. Example: with
            // centre 32, x 30 maps to 34 when the offset is 0 and to 35 when it is 1. y and z stay
            // unchanged.
            int mirroredX = (2 * centreLine) - gridPos.x + fullLineWidthOffset;

            return new Byte3((byte)mirroredX, gridPos.y, gridPos.z);
        }
        #endregion

        #region Svelto Magic
        /// <summary>
        /// Runs both paths each frame while painting is allowed and no fill is running. The place
        /// button sets the brush flag that PaintBrushColour reads, and that flag is left unchanged
        /// while a charge is in progress. Holding the paint bucket on a cube charges a fill, which
        /// starts once the hold time reaches the configured charge-up time.
        /// </summary>
        public void Tick(float deltaSec)
        {
            if (!paintMode.IsPaintingAllowed)
                return;

            if (_bucketFillRunning)
                return;

            //PaintBrush
            if (!_bucketFillChargingUp)
            {
                //Toggle
                if (InputRemapper.Instance.GetButton(InputActions.PLACE_CUBE_AXIS_NAME))
                {
                    _activatePaintBrush = true;
                }
                else
                {
                    _activatePaintBrush = false;
                    // Releasing the button forgets the last cell, so pressing again on the same
                    // cube paints it.
                    _previousGridPos = Byte3.MaxValue;
                }
            }

            //Bucket Fill
            bool isHitCube = raycastInfo.hitCube != null;            

            if (isHitCube && InputRemapper.Instance.GetButtonDown(InputActions.PAINT_BUCKET))
            {
                _bucketFillChargingUp = true;
                _bucketFillChargeUpHoldTime = 0;

                // The start callback gets the full charge time on the first press and, while the
                // button is held, the time still remaining.
                paintMode.onBucketFillChargeUpStart?.Invoke(Config.Current.Mothership.PaintModeBucketFillChargeUpTime);
            }
            else if (isHitCube && _bucketFillChargingUp && InputRemapper.Instance.GetButton(InputActions.PAINT_BUCKET))
            {
                _bucketFillChargeUpHoldTime += Time.deltaTime;

                paintMode.onBucketFillChargeUpStart?.Invoke(Config.Current.Mothership.PaintModeBucketFillChargeUpTime - _bucketFillChargeUpHoldTime);
            }
            else if (_bucketFillChargingUp)
            {
                // Releasing the button, or no longer looking at a cube, cancels the charge and
                // resets the hold time.
                _bucketFillChargingUp = false;
                _bucketFillChargeUpHoldTime = 0;

                paintMode.onBucketFillChargeUpEnd?.Invoke();
            }

            if (!_bucketFillChargingUp)
                return;

            if (_bucketFillChargeUpHoldTime < Config.Current.Mothership.PaintModeBucketFillChargeUpTime)
                return;

            _activatePaintBrush = false;

            BucketFillColour();
        }

        /// <summary>
        /// Brush painting is driven by events: PaintBrushColour runs whenever the raycast info
        /// updates, not from Tick.
        /// </summary>
        public void OnDependenciesInjected()
        {
            //Check when hit cube has changed to begin painting
            raycastInfo.OnInfoUpdated += PaintBrushColour;
        }
        #endregion
    }
}
