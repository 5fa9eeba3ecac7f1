/*
 * Turns game events into hint conditions for HintSystemController. Each handler reports a HintType
 * through ConditionCompleted, and the controller decides which hints activate, pause or finish.
 * OnDependenciesInjected subscribes a handler only when some pending or never-disabling hint uses
 * its type and its event source was injected. Most handlers detach themselves once HintIsFinished
 * says no hint still needs that type. Weapon fire is wired per machine through
 * InitialiseHintsForMachine. HandleCharacterInput reports input conditions on each call and
 * removes the whole checker from the entity context once no hint is of an input type.
 */
using Framework;
using Svelto.IoC;
using UnityEngine;
using Framework.ES;
using Framework.Tick;
using Mothership;
using Svelto.DataStructures;
using CustomClasses.Simulation;

internal sealed class HintSystemConditionChecker : IComponent, IInitialize, IHandleCharacterInput, IInputComponent
{
    #region Attributes

    /// <summary>
    /// Entity context holding this checker; HandleCharacterInput uses it to remove the checker once
    /// no hint reacts to input any more.
    /// </summary>
    [Inject] public IEntitySystemContext root { private get; set; }
    [Inject] public IMachineBuilder machineBuilder {private get; set;}
    /// <summary>
    /// Owner of all hint state. Every handler reports to it, and asks it through HintIsFinished
    /// whether to stay subscribed.
    /// </summary>
    [Inject] public HintSystemController hintManager { private get; set; }
    [Inject] public IDispatchWorldSwitching worldSwitchDispatcher { private get; set; }
    [Inject] public CubeSelectorDisplay cubeSelector { private get; set; }
    [Inject] public CubeDepotDisplay cubeDepot { private get; set; }
    [Inject] public TechTreeDisplay techTree { private get; set; }
    [Inject] public GarageDisplay garageDisplay { private get; set; }
    [Inject] public IGalaxyCashPresenter galaxyShopDisplay { private get; set; }
    /// <summary>
    /// Selection source shared by up to three handlers (rotateable, non-rotateable and any cube),
    /// each of which is attached and detached on its own.
    /// </summary>
    [Inject] public ICubeHolder selectedCube { private get; set; }
    [Inject] public ICubeCatalog cubeTypeInventory { private get; set; }
    [Inject] public DestructionReporter destructionReporter { private get; set; }
    [Inject] public MachineRootContainer machineRootContainer { private get; set; }
    [Inject] public MachinesContainer machineContainer { private get; set; }
    [Inject] public PlayerTeamsContainer playerTeamsContainer { private get; set; }
    [Inject] public PlayerLevel playerLevel { private get; set; }
    [Inject] public CubeLauncherPermission launcherPermission { private get; set; }
    [Inject] public CubeDepotCart cubeShopCart { private get; set; }
    [Inject] public CubeRatingData cubeRating { private get; set; }
    [Inject] public ChairTracker chairTracker { private get; set; }
    [Inject] public TopBarDisplay topBarDisplay { private get; set; }
    [Inject] public GUIInputController guiInputController { private get; set; }
    [Inject] public EnterBattleChecker enterBattleChecker { private get; set; }

    #endregion Attributes
    #region IInitialize Methods

    /// <summary>
    /// Every subscription below has two guards: DoesHintUse must find a hint of that type whose
    /// progress byte is still zero or that never disables, and the source must not be null.
    /// DoesHintUse indexes the controller's progress list, so that list must be loaded before this
    /// runs.
    /// </summary>
    public void OnDependenciesInjected()
    {
        // Reported before any subscription, so a hint whose DisplayAfterEvent is Always becomes
        // active, and may move the display countdown, as soon as the checker is set up.
        hintManager.ConditionCompleted(HintType.Always);

        if(hintManager.DoesHintUse(HintType.EnterSimulation) && worldSwitchDispatcher != null)
        {
            // The iterator object is created here, but its body only runs when the dispatcher
            // advances it, so isMothership is read at switch time, not at registration.
            worldSwitchDispatcher.OnWorldIsSwitching.Add(SwitchToSimulation());
        }

        if(hintManager.DoesHintUse(HintType.ReturnToWorkshop) && worldSwitchDispatcher != null)
        {
            worldSwitchDispatcher.OnWorldIsSwitching.Add(SwitchToWorkshop());
        }

        if(hintManager.DoesHintUse(HintType.DriverSeatIsPlaced) && machineBuilder != null)
        {
            machineBuilder.OnPlaceCube += DrivingSeatPlaced;
        }

        if(hintManager.DoesHintUse(HintType.DriverSeatIsDeleted) && machineBuilder != null)
        {
            machineBuilder.OnDeleteCube += DrivingSeatDeleted;
        }

        if (hintManager.DoesHintUse(HintType.PlaceAnyCube) && machineBuilder != null)
        {
            machineBuilder.OnPlaceCube += CubePlaced;
        }

        if (hintManager.DoesHintUse(HintType.DeleteAnyCube) && machineBuilder != null)
        {
            machineBuilder.OnDeleteCube += CubeDeleted;
        }

        if(hintManager.DoesHintUse(HintType.OpenCubeSelector) && cubeSelector != null)
        {
            cubeSelector.OnShowCubeSelector += ShowCubeSelector;
        }

        if(hintManager.DoesHintUse(HintType.OpenDepot) && cubeDepot != null)
        {
            cubeDepot.OnShowCubeDepot += ShowCubeDepot;
        }

        if(hintManager.DoesHintUse(HintType.OpenTechTree) && techTree != null)
        {
            techTree.OnShowTechTree += ShowTechTree;
        }

        if(hintManager.DoesHintUse(HintType.OpenGarage) && garageDisplay != null)
        {
            garageDisplay.OnShowGarage += ShowGarage;
        }

        if(hintManager.DoesHintUse(HintType.OpenGalaxyShop) && galaxyShopDisplay != null)
        {
            galaxyShopDisplay.OnShowGalaxyShop += ShowGalaxyShop;
        }

        if(hintManager.DoesHintUse(HintType.PurchaseCube) && cubeShopCart != null)
        {
            cubeShopCart.OnPurchaseCube += PurchaseCube;
        }

        if(hintManager.DoesHintUse(HintType.SelectRotateableCube) && selectedCube != null)
        {
            selectedCube.OnCubeSelectedChanged += SelectRotateableCube;
        }

        if(hintManager.DoesHintUse(HintType.SelectNonRotateableCube) && selectedCube != null)
        {
            selectedCube.OnCubeSelectedChanged += SelectNonRotateableCube;
        }

        if (hintManager.DoesHintUse(HintType.SelectACube) && selectedCube != null)
        {
            selectedCube.OnCubeSelectedChanged += SelectACube;
        }

        if( hintManager.DoesHintUse(HintType.CauseDamage) && destructionReporter != null )
        {
            // CauseDamage and PlayerIsShot (further down) share OnLocalPlayerCubesDestroyed, and
            // each handler detaches separately when its own type is finished.
            destructionReporter.OnLocalPlayerCubesDestroyed += DestroyedCube;
        }

        if(hintManager.DoesHintUse(HintType.AttemptPlaceCube_NoneLeft) && launcherPermission != null )
        {
            launcherPermission.AttemptPlaceCubeNoneLeft += AttemptingPlaceCubeWhenNoneLeft;
        }

        if(hintManager.DoesHintUse(HintType.AttemptPlaceCube_DuplicateDrivingSeat) && launcherPermission != null)
        {
            launcherPermission.AttemptPlaceDuplicateDrivingSeat += AttemptingPlaceDuplicateDrivingSeat;
        }

        if(hintManager.DoesHintUse(HintType.AttemptPlaceCube_MultipleGunTypes) && launcherPermission != null )
        {
            launcherPermission.AttemptPlaceMoreThanOneGunType += AttemptPlaceMoreThanOneGunType;
        }

        if(hintManager.DoesHintUse(HintType.PlayerIsShot) && destructionReporter != null)
        {
            destructionReporter.OnLocalPlayerCubesDestroyed += PlayerShot;
        }

        if(hintManager.DoesHintUse(HintType.OpenTopBar) && topBarDisplay != null)
        {
            topBarDisplay.OnShowTopBar += ShowTopBar;
        }

        if(hintManager.DoesHintUse(HintType.CloseTopBar) && topBarDisplay != null)
        {
            topBarDisplay.OnHideTopBar += HideTopBar;
        }

        // This subscription has no DoesHintUse guard and is never removed, since the HintType only
        // arrives with each event.
        if (enterBattleChecker != null)
        {
            enterBattleChecker.FailedEnterBattle += HandleFailedToEnterBattle;
        }
    }

    #endregion IInitialize Methods
    #region External Methods
    /// <summary>
    /// Attaches FireWeapon to every weapon of a machine, but only while some hint still uses
    /// ShootWeapon; the controller forwards here from InitialiseMachineEvents. weapons must be
    /// non-null whenever the hint is in use, because its Length is read.
    /// </summary>
    public void InitialiseHintsForMachine(BaseWeapon[] weapons)
    {
        if (hintManager.DoesHintUse(HintType.ShootWeapon))
        {
            for( int i = 0; i < weapons.Length; ++i)
            {
                weapons[i].weapon.OnFireWeapon += FireWeapon;
            }
        }
    }

    /// <summary>
    /// Called by DisplayHint right after a hint is shown. For each active hint that ends or pauses
    /// on SelfShown, SelfShown is reported against hintIndex, the hint just shown. That hint
    /// therefore finishes or pauses only if its own fields name SelfShown, and with two matching
    /// active hints the same report is made twice.
    /// </summary>
    public void ShowingHint(int hintIndex)
    {
        foreach (Hint hint in hintManager.hints)
        {
            if (hint.IsActive)
            {
                if (hint.DisplayUntilEvent == HintType.SelfShown || hint.PauseAfterEvent == HintType.SelfShown)
                {
                    hintManager.ConditionCompleted(HintType.SelfShown, hintIndex);
                }
            }
        }
    }

    #endregion External Methods
    #region Condition Checking Methods

    // Character Input events
    public void HandleCharacterInput(InputCharacterData data)
    {
        // Check if either movement key is pressed
        if (data[CharacterInputAxis.HORIZONTAL] != 0 || data[CharacterInputAxis.VERTICAL] != 0)
        {
            // One non-zero movement axis reports both CharacterMove and MachineMove; which hints
            // react depends on their own event fields in the controller.
            hintManager.ConditionCompleted(HintType.CharacterMove);
            hintManager.ConditionCompleted(HintType.MachineMove);
        }
        
        // Check if jump key is pressed
        if (data[CharacterInputAxis.JUMP] != 0)
        {
            hintManager.ConditionCompleted(HintType.CharacterJump);
        }

        // Check if crouch key is pressed
        if (data[CharacterInputAxis.CROUCH] != 0)
        {
            hintManager.ConditionCompleted(HintType.CharacterCrouch);
        }

        // Check if mouse key is pressed
        if (data[CharacterInputAxis.MOUSE_X] != 0 || data[CharacterInputAxis.MOUSE_Y] != 0)
        {
            hintManager.ConditionCompleted(HintType.MoveMouseToLook);
        }


        // The self-removal check is skipped while the controller has no hint list.
        if (hintManager.hints != null)
        {
            foreach (Hint hint in hintManager.hints)
            {
                // Any hint of an input type keeps the checker alive, whatever its progress.
                // RotateCube counts here even though this method never reports it.
                if (hint.IsOfType(HintType.CharacterMove) ||
                    hint.IsOfType(HintType.MachineMove) ||
                    hint.IsOfType(HintType.CharacterJump) ||
                    hint.IsOfType(HintType.CharacterCrouch) ||
                    hint.IsOfType(HintType.MoveMouseToLook) ||
                    hint.IsOfType(HintType.RotateCube))
                {
                    return;
                }
            }

            // Reached only when no hint in the list is of any input type, so the checker takes
            // itself out of the entity context.
            root.RemoveComponent(this);
        }
    }

    // Mode changing events
    public System.Collections.IEnumerator SwitchToSimulation()
    {
        // Reports EnterSimulation only if isMothership is true when the dispatcher first advances
        // this enumerator; the single yield then ends it.
        if (WorldSwitching.isMothership)
        {
            hintManager.ConditionCompleted(HintType.EnterSimulation);
        }

        yield return null;
    } 

    public System.Collections.IEnumerator SwitchToWorkshop()
    {
        // Mirror of SwitchToSimulation: ReturnToWorkshop is reported only if isMothership is false
        // when this enumerator is advanced.
        if (!WorldSwitching.isMothership)
        {
            hintManager.ConditionCompleted(HintType.ReturnToWorkshop);
        }

        yield return null;
    }

    public void DrivingSeatPlaced(InstantiatedCube cube)
    {
        // Only cube types the rating data marks as a pilot seat count; other placements are
        // ignored by this handler.
        if (cubeRating.IsPilotSeat(cube.persistentCubeData.cubeType))
        {
            hintManager.ConditionCompleted(HintType.DriverSeatIsPlaced);

            // Detaches once HintIsFinished finds no pending hint still waiting on this type. A
            // NeverDisable hint of the type can keep the handler attached indefinitely.
            if (hintManager.HintIsFinished(HintType.DriverSeatIsPlaced))
            {
                machineBuilder.OnPlaceCube -= DrivingSeatPlaced;
            }
        }
    }

    public void DrivingSeatDeleted(InstantiatedCube cube)
    {
        if (cubeRating.IsPilotSeat(cube.persistentCubeData.cubeType))
        {
            hintManager.ConditionCompleted(HintType.DriverSeatIsDeleted);

            if (hintManager.HintIsFinished(HintType.DriverSeatIsDeleted))
            {
                machineBuilder.OnDeleteCube -= DrivingSeatDeleted;
            }
        }
    }


    // General cubes (depot, place, and launch) events
    public void CubePlaced(InstantiatedCube cube)
    {
        // Every placement counts, pilot seat or not. OnPlaceCube may carry DrivingSeatPlaced at
        // the same time, and each handler detaches on its own type.
        hintManager.ConditionCompleted(HintType.PlaceAnyCube);

        if (hintManager.HintIsFinished(HintType.PlaceAnyCube))
        {
            machineBuilder.OnPlaceCube -= CubePlaced;
        }
    }

    public void CubeDeleted(InstantiatedCube cube)
    {
        hintManager.ConditionCompleted(HintType.DeleteAnyCube);

        if (hintManager.HintIsFinished(HintType.DeleteAnyCube))
        {
            machineBuilder.OnDeleteCube -= CubeDeleted;
        }
    }

    public void ShowCubeSelector()
    {
        hintManager.ConditionCompleted(HintType.OpenCubeSelector);

        // Same report-then-detach pattern as the other display handlers, keyed on
        // OpenCubeSelector.
        if (hintManager.HintIsFinished(HintType.OpenCubeSelector))
        {
            cubeSelector.OnShowCubeSelector -= ShowCubeSelector;
        }
    }

    public void ShowCubeDepot()
    {
        hintManager.ConditionCompleted(HintType.OpenDepot);

        if (hintManager.HintIsFinished(HintType.OpenDepot))
        {
            cubeDepot.OnShowCubeDepot -= ShowCubeDepot;
        }
    }

    public void ShowTechTree()
    {
        hintManager.ConditionCompleted(HintType.OpenTechTree);

        if (hintManager.HintIsFinished(HintType.OpenTechTree))
        {
            techTree.OnShowTechTree -= ShowTechTree;
        }
    }

    public void ShowGarage()
    {
        hintManager.ConditionCompleted(HintType.OpenGarage);

        if (hintManager.HintIsFinished(HintType.OpenGarage))
        {
            garageDisplay.OnShowGarage -= ShowGarage;
        }
    }

    public void ShowTopBar()
    {
        // Opening and closing the top bar are separate types with separate subscriptions, so one
        // can finish while the other keeps listening.
        hintManager.ConditionCompleted(HintType.OpenTopBar);

        if (hintManager.HintIsFinished(HintType.OpenTopBar))
        {
            topBarDisplay.OnShowTopBar -= ShowTopBar;
        }
    }

    public void HideTopBar()
    {
        hintManager.ConditionCompleted(HintType.CloseTopBar);

        if (hintManager.HintIsFinished(HintType.CloseTopBar))
        {
            topBarDisplay.OnHideTopBar -= HideTopBar;
        }
    }

    public void ShowGalaxyShop()
    {
        hintManager.ConditionCompleted(HintType.OpenGalaxyShop);

        if (hintManager.HintIsFinished(HintType.OpenGalaxyShop))
        {
            galaxyShopDisplay.OnShowGalaxyShop -= ShowGalaxyShop;
        }
    }

    public void PurchaseCube()
    {
        // The event carries no cube data, so any purchase notification completes the condition.
        hintManager.ConditionCompleted(HintType.PurchaseCube);

        if (hintManager.HintIsFinished(HintType.PurchaseCube))
        {
            cubeShopCart.OnPurchaseCube -= PurchaseCube;
        }
    }

    public void SelectRotateableCube(CubeTypeID cubeID)
    {
        // The selected type's persistent data comes from the catalog. Its canRotate flag decides
        // which of the two selection hints this change counts toward.
        PersistentCubeData data = cubeTypeInventory.CubeTypeDataOf(cubeID).cubeData;

        if (data.canRotate)
        {
            hintManager.ConditionCompleted(HintType.SelectRotateableCube);

            if( hintManager.HintIsFinished(HintType.SelectRotateableCube))
            {
                selectedCube.OnCubeSelectedChanged -= SelectRotateableCube;
            }
        }
    }

    public void SelectNonRotateableCube(CubeTypeID cubeID)
    {
        PersistentCubeData data = cubeTypeInventory.CubeTypeDataOf(cubeID).cubeData;

        if (!data.canRotate)
        {
            hintManager.ConditionCompleted(HintType.SelectNonRotateableCube);

            if(hintManager.HintIsFinished(HintType.SelectNonRotateableCube))
            {
                selectedCube.OnCubeSelectedChanged -= SelectNonRotateableCube;
            }
        }
    }

    public void SelectACube(CubeTypeID cubeID)
    {
        // Counts any selection change, whatever the cube can do.
        hintManager.ConditionCompleted(HintType.SelectACube);

        if(hintManager.HintIsFinished(HintType.SelectACube))
        {
            selectedCube.OnCubeSelectedChanged -= SelectACube;
        }
    }

    // Weapon events
    public void FireWeapon(int firingPlayerID)
    {
        // Fire events whose firing ID is not the local player's, as IsMe judges it for a player
        // target, are ignored.
        if (!playerTeamsContainer.IsMe(firingPlayerID, TargetType.Player))
        {
            return;
        }

        hintManager.ConditionCompleted(HintType.ShootWeapon);

        if (hintManager.HintIsFinished(HintType.ShootWeapon))
        {
            // Unsubscribing needs the weapons again, so they are looked up under the firing
            // player's active machine root. Only BaseWeapon components in that hierarchy are
            // detached.
            int machineID     = machineContainer.GetActiveMachineId(TargetType.Player, firingPlayerID);
            GameObject player = machineRootContainer.GetMachineRoot(TargetType.Player, firingPlayerID, machineID);

            BaseWeapon[] weapons = player.GetComponentsInChildren<BaseWeapon>();

            foreach (var weapon in weapons)
            {
                weapon.weapon.OnFireWeapon -= FireWeapon;
            }
        }
    }

    public void DestroyedCube(int shooterId, FasterList<InstantiatedCube> cubes, bool machineDestroyed)
    {
        // Shooter, cube list and destroyed flag are ignored; any report from
        // OnLocalPlayerCubesDestroyed counts.
        hintManager.ConditionCompleted(HintType.CauseDamage);

        if (hintManager.HintIsFinished(HintType.CauseDamage))
        {
            destructionReporter.OnLocalPlayerCubesDestroyed -= DestroyedCube;
        }
    }

    public void AttemptingPlaceCubeWhenNoneLeft(CubeTypeID cubeID)
    {
        // The cube ID is not used; any attempt raised through AttemptPlaceCubeNoneLeft counts.
        hintManager.ConditionCompleted(HintType.AttemptPlaceCube_NoneLeft);

        if (hintManager.HintIsFinished(HintType.AttemptPlaceCube_NoneLeft))
        {
            launcherPermission.AttemptPlaceCubeNoneLeft -= AttemptingPlaceCubeWhenNoneLeft;
        }
    }

    public void AttemptingPlaceDuplicateDrivingSeat()
    {
        hintManager.ConditionCompleted(HintType.AttemptPlaceCube_DuplicateDrivingSeat);

        if (hintManager.HintIsFinished(HintType.AttemptPlaceCube_DuplicateDrivingSeat))
        {
            launcherPermission.AttemptPlaceDuplicateDrivingSeat -= AttemptingPlaceDuplicateDrivingSeat;
        }
    }

    public void AttemptPlaceMoreThanOneGunType()
    {
        hintManager.ConditionCompleted(HintType.AttemptPlaceCube_MultipleGunTypes);

        if (hintManager.HintIsFinished(HintType.AttemptPlaceCube_MultipleGunTypes))
        {
            launcherPermission.AttemptPlaceMoreThanOneGunType -= AttemptPlaceMoreThanOneGunType;
        }
    }

    public void PlayerShot(int shooterId, FasterList<InstantiatedCube> cubes, bool machineDestroyed)
    {
        // Same event as DestroyedCube but reported as PlayerIsShot, so the two hint types progress
        // and detach separately.
        hintManager.ConditionCompleted(HintType.PlayerIsShot);

        if (hintManager.HintIsFinished(HintType.PlayerIsShot))
        {
            destructionReporter.OnLocalPlayerCubesDestroyed -= PlayerShot;
        }
    }

    private void HandleFailedToEnterBattle(HintType hintType)
    {
        // The HintType chosen by EnterBattleChecker is passed on unchanged to every hint.
        hintManager.ConditionCompleted(hintType);
    }

#endregion Condition Checking Methods
}
