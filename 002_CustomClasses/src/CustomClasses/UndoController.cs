/*
 * Keeps an undo history for machine editing, with a separate newest-first list for each garage
 * slot. After framework initialization it subscribes to the builder's place and delete events and
 * records an inverse action for each one; machine moves are recorded when AddMachineMoveToHistory
 * is called. An undo input runs the newest action for the current slot with recording switched
 * off. That way the place or delete events raised by the revert are not added back to the history.
 * Recording also pauses while any obstructor is registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Svelto.Context;
using System.Linq;

namespace CustomClasses
{
    class UndoController : IWaitForFrameworkInitialization, IHandleEditingInput
    {
        #region Actions
        /// <summary>
        /// Each subclass stores what it needs to reverse one edit and applies the reversal in
        /// Execute.
        /// </summary>
        internal abstract class UndoAction
        {
            public abstract void Execute();
        }

        internal class RevertCubePlacementAction : UndoAction
        {
            readonly Byte3 _gridPos;
            readonly IMachineBuilder builder;
            readonly IMachineMap map;

            public RevertCubePlacementAction(Byte3 gridPos, IMachineBuilder builder, IMachineMap map)
            {
                _gridPos = gridPos;
                this.builder = builder;
                this.map = map;
            }

            /// <summary>
            /// Removes the cube placed at the stored grid position; if that cell is already empty
            /// it only logs an error.
            /// </summary>
            public override void Execute()
            {
                var cell = map.GetCellAt(_gridPos);
                if (cell == null)
                {
                    Utility.Console.LogError($"[{this.GetType().Name}] cube returned null for {_gridPos}");
                    return;
                }

                // audio
                if (_LastAudioFrame != TimeC.framesSinceSceneStart)
                {
                    _LastAudioFrame = TimeC.framesSinceSceneStart;
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.CubeDelete, 1.25f);
                }

                builder.RemoveCube(cell.info);
            }
        }

        internal class RevertCubeRemovalAction : UndoAction
        {
            readonly Byte3 _gridPos;
            readonly CubeTypeID _cubeId;
            readonly InstantiatedCube.MothershipUndoData _undoData;

            readonly IMachineBuilder builder;
            readonly IMachineMap map;
            readonly ICubeInventory inventory;
            readonly HintSystemController hintSystem;

            public RevertCubeRemovalAction(
                Byte3 gridPos,
                CubeTypeID cubeId,
                InstantiatedCube.MothershipUndoData undoData,
                IMachineBuilder builder,
                IMachineMap map,
                ICubeInventory inventory,
                HintSystemController hintSystem)
            {
                _gridPos = gridPos;
                _cubeId = cubeId;
                _undoData = undoData;
                this.builder = builder;
                this.map = map;
                this.inventory = inventory;
                this.hintSystem = hintSystem;
            }

            /// <summary>
            /// Puts the removed cube back with its saved up direction and rotation. Does nothing if
            /// the cell is occupied. When the inventory has none of that cube left, it triggers the
            /// no-cubes-left hint instead of placing.
            /// </summary>
            public override void Execute()
            {
                var cell = map.GetCellAt(_gridPos);
                if (cell != null)
                {
                    Utility.Console.LogError($"[{this.GetType().Name}] cube at {_gridPos} already exists");
                    return;
                }

                if (inventory.GetCubeLeftCount(_cubeId) == 0u)
                {
                    hintSystem.ConditionCompleted(HintType.AttemptPlaceCube_NoneLeft_OnUndo);
                    return;
                }

                // audio
                if (_LastAudioFrame != TimeC.framesSinceSceneStart)
                {
                    _LastAudioFrame = TimeC.framesSinceSceneStart;
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.CubePlace_SpecialMedium, 1.25f);
                }

                builder.PlaceCubeDirect((Int3)_gridPos, _undoData.cubeUpDirection, _cubeId, _undoData.cubeRotationAmount);
            }
        }

        internal class RevertMoveMachineAction : UndoAction
        {
            Int3 _movedBy;
            IMachineMap map;
            MachineMover mover;

            public RevertMoveMachineAction(Int3 movedBy, IMachineMap map, MachineMover mover)
            {
                _movedBy = movedBy;
                this.map = map;
                this.mover = mover;
            }

            /// <summary>
            /// Moves every instantiated cube by the negated translation, so a move of (2, 0, -1) is
            /// undone by (-2, 0, 1).
            /// </summary>
            public override void Execute()
            {
                var allMachines = map.GetAllInstantiatedCubes();

                // Audio
                if (_LastAudioFrame != TimeC.framesSinceSceneStart)
                {
                    _LastAudioFrame = TimeC.framesSinceSceneStart;
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.SubMenuSwap, 1.25f);
                }

                mover.MoveValidCubesSilently(allMachines, -_movedBy);
            }
        }

        internal class RevertMultiAction : UndoAction
        {
            List<UndoAction> _undoActions;

            public RevertMultiAction(List<UndoAction> undoActions)
            {
                _undoActions = undoActions;
            }

            /// <summary>
            /// Each sub-action runs in its own try block, so one failure is logged and the rest
            /// still run.
            /// </summary>
            public override void Execute()
            {
                foreach (var action in _undoActions)
                {
                    try
                    {
                        action.Execute();
                    }
                    catch (Exception e)
                    {
                        Utility.Console.LogError(e);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Trimming begins only once a slot's list holds more than this many entries.
        /// </summary>
        const int MAX_ACTIONS_PER_STACK = 2048;

        /// <summary>
        /// Recording is off while an undo runs and while any obstructor is registered.
        /// </summary>
        bool RecordActions => !_reverting && !(_recorderObstructors > 0);

        readonly Dictionary<int, LinkedList<UndoAction>> _actionListPerBay = new Dictionary<int, LinkedList<UndoAction>>();
        /// <summary>
        /// Creates the list for a garage slot on first use, so each slot keeps its own history and
        /// switching slots never mixes them.
        /// </summary>
        LinkedList<UndoAction> CurrentBayActionList
        {
            get
            {
                var idx = ((int)garagePresenter.currentGarageSlot);
                if (!_actionListPerBay.TryGetValue(idx, out LinkedList<UndoAction> bayList))
                {
                    bayList = new LinkedList<UndoAction>();
                    _actionListPerBay[idx] = bayList;
                }
                return bayList;
            }
        }

        /// <summary>
        /// A counter rather than a flag, so each AddObstructor needs a matching RemoveObstructor
        /// before recording resumes.
        /// </summary>
        int _recorderObstructors = 0;
        static int _LastAudioFrame = 0;
        bool _reverting = false;

        // injects
        #region Injections

        [Svelto.IoC.Inject(true)]
        internal GaragePresenter garagePresenter { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal IMachineBuilder machineBuilder { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal IMachineMap machineMap { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal ICubeInventory cubeInventory { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal HintSystemController hintSystem { private get; set; }

        #endregion

        // Recorder Obstruction
        public void AddObstructor()
        {
            _recorderObstructors++;
        }

        public void RemoveObstructor()
        {
            _recorderObstructors--;
        }

        /// <summary>
        /// New actions go to the front, so the back holds the oldest entry, which is dropped when
        /// the list is over the limit.
        /// </summary>
        internal void RecordAction(UndoAction action)
        {
            var actionList = CurrentBayActionList;
            if (actionList.Count > MAX_ACTIONS_PER_STACK)
                actionList.RemoveLast();

            actionList.AddFirst(action);
        }

        /// <summary>
        /// Needs a non-empty list, since First throws otherwise; HandleEditingInput checks the
        /// count first. The action is removed even when Execute throws, so a failing entry does not
        /// block later undos.
        /// </summary>
        void Undo()
        {
            var actionList = CurrentBayActionList;
            UndoAction action = actionList.First();

            // Avoid recording the reverted changes
            _reverting = true;

            // _reverting is set before Execute, so builder events raised by the revert are ignored
            // by the history handlers.
            try
            {
                action.Execute();
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }

            actionList.RemoveFirst();

            _reverting = false;
        }

        #region Event Handlers
        public void OnFrameworkInitialized()
        {
            // Reset because the field is static and is shared across all controller instances and
            // actions.
            _LastAudioFrame = -1;

            machineBuilder.OnPlaceCube += AddCubePlacementToHistory;
            machineBuilder.OnDeleteCube += AddCubeRemovalToHistory;
        }

        void AddCubePlacementToHistory(InstantiatedCube cube)
        {
            if (RecordActions)
                RecordAction(new RevertCubePlacementAction(cube.gridPos, machineBuilder, machineMap));
        }

        void AddCubeRemovalToHistory(InstantiatedCube cube)
        {
            if (RecordActions)
                RecordAction(new RevertCubeRemovalAction(
                    cube.gridPos,
                    cube.CubeType,
                    cube.mothershipUndoData,
                    machineBuilder,
                    machineMap,
                    cubeInventory,
                    hintSystem));
        }

        /// <summary>
        /// A zero translation is not recorded, since undoing it would change nothing.
        /// </summary>
        internal void AddMachineMoveToHistory(Int3 translation, MachineMover machineMover)
        {
            if (RecordActions && translation != Int3.zero)
                RecordAction(new RevertMoveMachineAction(translation, machineMap, machineMover));
        }

        public void HandleEditingInput(InputEditingData data)
        {
            // Undo runs only when the undo axis is nonzero, the current slot's history is not
            // empty, and the garage is not building a robot.
            if (data[EditingInputAxis.UNDO] != 0 && CurrentBayActionList.Count > 0 && !garagePresenter.isBuildingRobot)
            {
                Undo();
            }
        }
        #endregion
    }
}
