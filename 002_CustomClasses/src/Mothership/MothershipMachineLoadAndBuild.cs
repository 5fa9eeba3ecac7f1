/*
 * Loads a machine through a service request and then rebuilds it in the garage. The request is
 * either the current machine or a given garage slot. Both paths share one success handler and one
 * failure handler. The build is held back until the cube inventory has loaded.
 */
using System;
using Fabric;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Mothership
{
    internal sealed class MothershipMachineLoadAndBuild
    {
        [Inject]
        internal IMachineBuilder machineBuilder { private get; set; }
        [Inject]
        internal ICubeInventory cubeInventory { private get; set; }
        [Inject]
        internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject]
        internal CubeRatingData cubeRating { private get; set; }
        [Inject]
        internal MachineEditorBuilder editorMachineBuilder { private get; set; }

        public void BuildInitialMachine(Action onSuccess)
        {
            var loadRequest = serviceFactory.Create<ILoadCurrentMachineRequest>();
            // The answer pairs the success callback, which carries the caller's onSuccess, with
            // OnLoadFailed.
            loadRequest.SetAnswer(new ServiceAnswer<LoadMachineResult>(result =>
            {
                OnLoadSuccess(result, onSuccess);

            }, OnLoadFailed));
            loadRequest.Execute();
        }

        public void BuildGarageSlotMachine(uint garageSlot, Action onSuccess)
        {
            var loadRequest = serviceFactory.Create<ILoadMachineRequest, GarageSlotParam>(new GarageSlotParam(garageSlot));
            loadRequest.SetAnswer(new ServiceAnswer<LoadMachineResult>(result =>
            {
                OnLoadSuccess(result, onSuccess);

            }, OnLoadFailed));
            loadRequest.Execute();
        }

        private void OnLoadSuccess(LoadMachineResult result, Action onSuccess)
        {
            // The build runs when cubeInventory invokes this callback, not straight away.
            cubeInventory.RunWhenInventoryLoaded = () =>
            {
                try
                {
                    // Obsolete cubes are stripped from the loaded model and the garage is emptied
                    // before building, so the build starts from a cleared garage.
                    machineBuilder.RemoveObsoleteCubes(result.model);
                    machineBuilder.RemoveAllCubesGarage();
                    editorMachineBuilder.BuildMachineInGarage(result.garageSlot, result.model, onSuccess);
                }
                catch (Exception e)
                {
                    // An exception is logged and not rethrown. If it happens before
                    // BuildMachineInGarage is reached, this code never calls onSuccess.
                    Debug.LogException(e);
                }
                
            };
        }

        private void OnLoadFailed(ServiceBehaviour behaviour)
        {
            // A failed load only shows the standard error window, and onSuccess is not called.
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }
    }
}
