/*
 * Owns the status-effect HUD and routes effect events to it. Build must be called before any other
 * member, since it builds the HUD from the prefab and subscribes to machine destruction.
 * Local-player effects go straight to the HUD, effects on other players are only raised as an
 * event, and LateTick drives the HUD's update while it is shown.
 */
using CustomClasses.Utils;

using Framework.Tick;

using SpriteConverter;

using UnityEngine;


using Svelto.IoC;



using System;

namespace CustomClasses.UI
{
    class StatusEffectHudController : ILateTickable, IHUD, Framework.ES.IComponent
    {
        bool _isShown = true; 
        private StatusEffectHud _statusEffectHud;

        public event ShowStatusEffectEvent OnShowRemotePlayerStatusEffectEvent;
        public event HideStatusEffectEvent OnHideRemotePlayerStatusEffectEvent;

        [Inject]
        IGameObjectFactory goFactory { get; set; }

        [Inject]
        DestructionReporter destructionReporter { get; set; }

        [Inject]
        PlayerTeamsContainer teamsContainer { get; set; }

        public bool VisibleInCountdown => false;
        public GuiScreens[] ScreenWhitelist => null;
        public bool ShouldBeVisible => true;
        public bool CanBeObstructed => false;

        public void Build()
        {
            _statusEffectHud = goFactory.Build(AssetBundleContainer.LoadGameObject("HUD_StatusEffectsDisplay", "CustomUI")).GetComponent<StatusEffectHud>();
            destructionReporter.OnMachineDestroyed += OnPlayerDestroyed;
        }

        void OnPlayerDestroyed(int playerId)
        {
            // Only the local player's destruction fades out its effects; the HUD's key view is
            // enumerated while HideOnDeath changes element state only, not the dictionary.
            if (teamsContainer.localPlayerId == playerId)
            {
                foreach (int id in _statusEffectHud.GetActiveEffectIds())
                {
                    _statusEffectHud.HideOnDeath(id);
                }
            }
        }

        public void ShowLocalPlayerEffect(int statusEffectId, string iconName, Color iconColor, Color fillColor, string name, float effectDuration, float effectEndTime, TimeType timeType)
        {
            // The atlas is loaded and the icon name converted to a sprite on every call to this
            // overload.
            UIAtlas atlas = AssetBundleContainer.LoadMonoBehaviour<UIAtlas>("StatusEffectsAtlas", null);
            Sprite icon = SpriteConvert.ConvertToUnitySprite(iconName, atlas);

            ShowLocalPlayerEffect(statusEffectId, icon, iconColor, fillColor, name, effectDuration, effectEndTime, timeType);
        }

        public void ShowLocalPlayerEffect(int statusEffectId, Sprite icon, Color iconColor, Color fillColor, string name, float effectDuration, float effectEndTime, TimeType timeType)
        {
            _statusEffectHud.Show(statusEffectId, icon, iconColor, fillColor, name, effectDuration, effectEndTime, timeType);
        }

        public void ShowOtherPlayerEffect(int playerId, int statusEffectId, string iconName, Color iconColor, float effectEndTime)
        {
            try
            {
                // Nothing is shown here for remote players; subscribers do the work, and an
                // exception they throw is logged rather than passed on to the caller.
                OnShowRemotePlayerStatusEffectEvent?.Invoke(playerId, statusEffectId, iconName, iconColor, effectEndTime);
            }
            catch (Exception exception)
            {
                Utility.Console.LogError(exception);
            }
        }

        public void Hide(int statusEffectId)
        {
            _statusEffectHud.Hide(statusEffectId);
        }
        
        public void LateTick(float deltaSec)
        {
            // While hidden the HUD gets no updates, so queued removals and fades wait until it is
            // active again.
            if (_isShown)
            {
                _statusEffectHud.OnTick(deltaSec);
            }
        }

        public void SetHudActive(bool active)
        {
            _isShown = active;
            _statusEffectHud.gameObject.SetActive(active);
        }
    }
}
