/*
 * Sets up a machine's runtime components once its cubes are built. RunPhysicsActivation makes the
 * body kinematic through PhysicsActivator, then adds audio and camera-distance behaviours to the
 * rigidbody's GameObject, each only when the machine has parts that need it. The player and enemy
 * entry points share one weapon setup: it creates a single fire-timing behaviour on the machine
 * root, builds one manager for all weapons and records it on the preloaded machine.
 */
using System.Collections.Generic;
using UnityEngine;

internal static class MachineActivationUtility
{
    /// <summary>
    /// Motor audio is added to every machine. Jet and hover-blade audio are added only when at
    /// least one such cube exists in the rigidbody's hierarchy.
    /// </summary>
    private static void BuildStandardMonobehaviours(Svelto.IoC.IMonoBehaviourFactory monoBehaviourFactory, RBEntity rbData, ref PreloadedMachine machinePreloader)
    {

        var rb = rbData.rigidBody;
        var go = rb.gameObject;

        monoBehaviourFactory.Build<MachineMotorAudio>(() => go.AddComponent<MachineMotorAudio>());

        var cubeJets = go.GetComponentsInChildren<CubeJet>();
        if(cubeJets.Length > 0)
            monoBehaviourFactory.Build<MachineJetAudio>(() => go.AddComponent<MachineJetAudio>());

        var hoverblades = go.GetComponentsInChildren<CubeHoverBlade>();
        if (hoverblades.Length > 0f)
            monoBehaviourFactory.Build<MachineHoverBladeAudio>(() => go.AddComponent<MachineHoverBladeAudio>());

        // This scan runs after the audio components are added, and GetComponentsInChildren
        // includes the root object. Any of those components that implements IGetDistanceFromCamera
        // is therefore collected as well.
        var monoBehaviours = go.GetComponentsInChildren<MonoBehaviour>();
        var cameraDistanceGetters = new List<IGetDistanceFromCamera>();
        for (int i = 0; i < monoBehaviours.Length; i++)
        {
            var getter = monoBehaviours[i] as IGetDistanceFromCamera;
            if (getter != null)
                cameraDistanceGetters.Add(getter);
        }
        // The updater is created only when at least one getter was found, and it receives the full
        // list together with the rigidbody.
        if(cameraDistanceGetters.Count > 0)
        {
            var distanceUpdater = monoBehaviourFactory.Build<MachineDistanceFromCameraUpdater>(() => go.AddComponent<MachineDistanceFromCameraUpdater>());
            distanceUpdater.Initialize(cameraDistanceGetters, rb);
        }
    }

    public static void CreatePlayerWeaponManagers(Simulation.WeaponFireManagerFactory weaponFireManagerFactory,Svelto.IoC.IMonoBehaviourFactory monoBehaviourFactory, PreloadedMachine preloadedMachine, GameObject machineRoot, in RobotClass robotClass)
    {
        CreateWeaponManagers(weaponFireManagerFactory, monoBehaviourFactory, preloadedMachine, machineRoot, true, robotClass);
    }

    public static void CreateEnemyWeaponManagers(Simulation.WeaponFireManagerFactory weaponFireManagerFactory, Svelto.IoC.IMonoBehaviourFactory monoBehaviourFactory, PreloadedMachine preloadedMachine, GameObject machineRoot, in RobotClass robotClass)
    {
        CreateWeaponManagers(weaponFireManagerFactory, monoBehaviourFactory, preloadedMachine, machineRoot, false, robotClass);
    }

    /// <summary>
    /// With no BaseWeapon under the root, nothing is created and preloadedMachine.fireTiming keeps
    /// its previous value.
    /// </summary>
    private static void CreateWeaponManagers(Simulation.WeaponFireManagerFactory weaponFireManagerFactory, Svelto.IoC.IMonoBehaviourFactory monoBehaviourFactory, PreloadedMachine preloadedMachine, GameObject machineRoot, bool isLocalPlayer, RobotClass robotClass)
    {

        var weapons = machineRoot.GetComponentsInChildren<BaseWeapon>();

        if (weapons.Length > 0)
        {
            var fireTimingMono = monoBehaviourFactory.Build<Simulation.FireTimingMonoBehaviour>(() => machineRoot.AddComponent<Simulation.FireTimingMonoBehaviour>());

            if (isLocalPlayer)
            {
                fireTimingMono.local = true;
                // The manager is chosen from the runtime type of the first weapon found, so every
                // weapon on the machine goes to a manager picked for that one type.
                fireTimingMono.weaponManager = weaponFireManagerFactory.BuildForLocalPlayer(weapons[0].GetType(), weapons, fireTimingMono, robotClass);
            }
            else
            {
                fireTimingMono.local = false;
                fireTimingMono.weaponManager = weaponFireManagerFactory.BuildForEnemy(weapons[0].GetType(), weapons, fireTimingMono, robotClass);
            }
            // Every weapon is pointed at the same shared manager, which is also the one stored on
            // the preloaded machine.
            foreach (var weapon in weapons)
            {
                weapon.weapon.weaponManager = fireTimingMono.weaponManager;
            }
            preloadedMachine.fireTiming = fireTimingMono.weaponManager;
        }
    }

    public static RBEntity RunPhysicsActivation(PreloadedMachine machinePreloader, Svelto.DataStructures.FasterList<Transform> allCubeTransforms, Svelto.DataStructures.FasterList<InstantiatedCube> allCubes, Transform allColliders, Vector3 targetPosition, Vector3 spawnPoint, Quaternion rotation, Svelto.IoC.IMonoBehaviourFactory monoBehaviourFactory, IMachineMap machineMap,TargetType targetType)
    {
        // Physics activation runs first because the behaviours below are attached to the
        // GameObject of the rigidbody it returns.
        var rbData = Simulation.PhysicsActivator.ActivatePhysicsKinematic(machinePreloader, allCubeTransforms, allCubes, allColliders, targetPosition, spawnPoint,rotation, machineMap, targetType);
        BuildStandardMonobehaviours(monoBehaviourFactory, rbData, ref machinePreloader);
        return rbData;
    }
}
