/*
 * Holds the game's user settings as one tree of nested option classes laid out for
 * System.Xml.Serialization, where attributes rename elements, write flags as XML attributes or
 * keep fields out of the file. Each field initializer is the default that stays in place when the
 * file has no value for it. After a load, OnPostLoad must run. It forces numeric options into
 * fixed ranges, copies the chat duration and crosshair colours into static holders, and restores
 * any event-log text template that lost a required placeholder. Fields marked XmlIgnore never come
 * from the file, so they keep their initializer value unless code sets them.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using CustomClasses;

public class Config
{
    public static Config Current;

    public AudioSettings Audio = new AudioSettings();

    public HUD HUDSettings = new HUD();

    public AccessibilitySettings Accessibility = new AccessibilitySettings();

    public ChatSettings Chat = new ChatSettings();

    public ControlsSettings Controls = new ControlsSettings();

    public ReplaySettings Replays = new ReplaySettings();

    public DamageLabelSettings DamageLabel = new DamageLabelSettings();

    public BattleEventLogSettings BattleEventLog = new BattleEventLogSettings();

    /// <summary>
    /// Serialized under the element name Miscellaneous rather than the field name Misc, so the XML
    /// file and the field name differ.
    /// </summary>
    [XmlElement("Miscellaneous")]
    public MiscSettings Misc = new MiscSettings();

    public MothershipSettings Mothership = new MothershipSettings();

    public PracticeModeSettings PracticeMode = new PracticeModeSettings();

    public AnimationSettings Animations = new AnimationSettings();

    public GraphicsSettings Graphics = new GraphicsSettings();

    public CrosshairSettings Crosshair = new CrosshairSettings();

    /// <summary>
    /// Serialized under the element name QualityOfLife, not QoL, so the XML file must use that name
    /// for these options to load.
    /// </summary>
    [XmlElement("QualityOfLife")]
    public QualityOfLifeSettings QoL = new QualityOfLifeSettings();

    public PhysicsSettings Physics = new PhysicsSettings();

    public CameraSettings Camera = new CameraSettings();

    public FunSettings Fun = new FunSettings();

    /// <summary>
    /// Brings values back into range after deserialization. Each clamp keeps a value that is inside
    /// its range and otherwise snaps it to the nearer bound: a BattleMaxFPS of 200 becomes 144, and
    /// 10 becomes 30. Values that are copied elsewhere are clamped before they are copied, so each
    /// copy is already in range.
    /// </summary>
    internal void OnPostLoad()
    {
        Graphics.BattleMaxFPS = Mathf.Clamp(Graphics.BattleMaxFPS, 30, 144);
        Graphics.MothershipMaxFPS = Mathf.Clamp(Graphics.MothershipMaxFPS, 30, 300);
        // CrosshairInaccuracyFeedback is XmlIgnore, so this clamp acts on the initializer 0.85 or
        // on a value code set before the call, never on file input.
        Accessibility.CrosshairInaccuracyFeedback = Mathf.Clamp(Accessibility.CrosshairInaccuracyFeedback, 0.4f, 2f);

        Camera.Camera2014_LerpSpeed = Mathf.Clamp(Camera.Camera2014_LerpSpeed, 0.025f, 0.95f);

        Clamp(ref Mothership.GarageBayMovementSpeed, 0.1f, 10f);
        Clamp(ref Mothership.GarageBaySprintSpeed, 0.1f, 10f);
        // Hold-to-place and hold-to-remove intervals have separate ranges: the remove maximum may
        // go down to 0.01, while the place maximum stops at 0.05.
        Clamp(ref Mothership.CubeManipulation.HoldToPlaceCubeIntervalStart, 0.2f, 5f);
        Clamp(ref Mothership.CubeManipulation.HoldToPlaceCubeIntervalAcceleration, 0f, 10f);
        Clamp(ref Mothership.CubeManipulation.HoldToPlaceCubeIntervalMax, 0.05f, 1f);
        Clamp(ref Mothership.CubeManipulation.HoldToRemoveCubeIntervalStart, 0.2f, 5f);
        Clamp(ref Mothership.CubeManipulation.HoldToRemoveCubeIntervalAcceleration, 0f, 10f);
        Clamp(ref Mothership.CubeManipulation.HoldToRemoveCubeIntervalMax, 0.01f, 1f);

        // WorldTransitionTimeMult is excluded from XML, so this clamp applies only to its in-code
        // value.
        Clamp(ref Misc.WorldTransitionTimeMult, 0.1f, 3f);

        // Uses the integer overload, so a stored MaxLinesToDisplay of 20 becomes 12 and 2 becomes
        // 4.
        Clamp(ref BattleEventLog.MaxLinesToDisplay, 4, 12);

        // The floor reflection quality threshold shares the 0 to 5 range applied by
        // ClampQualitySetting.
        ClampQualitySetting(ref Graphics.MothershipFloorReflection.MinimumGraphicsQuality);

        Clamp(ref DamageLabel.DisplayTimeSeconds, 0.1f, 5f);

        // The 0 to 1 range pairs with VoiceoverDisabled, which treats 0.01 or less as off.
        Clamp(ref Audio.VoiceoverVolumeMultiplier, 0f, 1f);

        Clamp(ref Chat.MessageDisplayTimeSeconds, 3f, 60f);
        // Copies the already clamped chat duration into the HUDChatWidget static. Changing
        // Chat.MessageDisplayTimeSeconds later reaches the widget only when this assignment runs
        // again.
        HUDChatWidget.MessageDuration = Chat.MessageDisplayTimeSeconds;

        // The replay tickrate is held between 19 and 33, so a stored 40 is saved back as 33.
        Clamp(ref Replays.RecordingTickrate, 19, 33);

        // The bucket fill charge-up time may reach 5 while the animation time stops at 4.
        Clamp(ref Mothership.PaintModeBucketFillChargeUpTime,  0.5f, 5f);
        Clamp(ref Mothership.PaintModeBucketFillAnimationTime, 0.5f, 4f);

        // pre-cache the colors
        Crosshair.Apply();

        // legacy check
        if (!BattleEventLog.PlayerDestroyedText.Contains("%SHOOTER%") || !BattleEventLog.PlayerDestroyedText.Contains("%DESTROYED%"))
            BattleEventLog.PlayerDestroyedText = "%SHOOTER% destroyed %DESTROYED%";

        // As with the destroyed text above, a teleport-in template without %PLAYER% is discarded
        // and replaced whole by its default; the user's text is not patched.
        if (!BattleEventLog.PlayerTeleportedInText.Contains("%PLAYER%"))
            BattleEventLog.PlayerTeleportedInText = "%PLAYER% teleported in";

        if (!BattleEventLog.PlayerTeleportedOutText.Contains("%PLAYER%"))
            BattleEventLog.PlayerTeleportedOutText = "%PLAYER% returned to mothership";

        // PlayerReconnectedText is XmlIgnore, so this check only changes something if code altered
        // the text before the call.
        if (!BattleEventLog.PlayerReconnectedText.Contains("%PLAYER%"))
            BattleEventLog.PlayerReconnectedText = "%PLAYER% reconnected to the battle";

        // The spotted and switched templates need both %PLAYER% and %ROBOTCLASS%. Missing either
        // one resets the whole string, so "%PLAYER% spotted" becomes the default.
        if (!BattleEventLog.PlayerSpottedText.Contains("%PLAYER%") || !BattleEventLog.PlayerSpottedText.Contains("%ROBOTCLASS%"))
            BattleEventLog.PlayerSpottedText = "%PLAYER% (%ROBOTCLASS%) spotted";

        if (!BattleEventLog.PlayerSwitchedRobotText.Contains("%PLAYER%") || !BattleEventLog.PlayerSwitchedRobotText.Contains("%ROBOTCLASS%"))
            BattleEventLog.PlayerSwitchedRobotText = "%PLAYER% switched to %ROBOTCLASS%";
    }

    /// <summary>
    /// These helpers write the clamped result back through ref, so each call site names the field
    /// only once. Mathf.Clamp returns min below the range and max above it.
    /// </summary>
    private void Clamp(ref int value, int min, int max) =>
        value = Mathf.Clamp(value, min, max);
    private void Clamp(ref float value, float min, float max) =>
        value = Mathf.Clamp(value, min, max);
    /// <summary>
    /// Graphics quality levels are held to 0 through 5.
    /// </summary>
    private void ClampQualitySetting(ref int value) =>
        value = Mathf.Clamp(value, 0, 5);

    // option classes
    public class AudioSettings
    {
        /// <summary>
        /// Derived from the multiplier and kept out of XML, so it is never written or read. A
        /// multiplier of 0.005 counts as disabled.
        /// </summary>
        [XmlIgnore]
        public bool VoiceoverDisabled => VoiceoverVolumeMultiplier <= 0.01f;

        public float VoiceoverVolumeMultiplier = 1f;

        public bool UseElectromaniaSoundsForCarbon6MegaSMG = true;
    }

    public class HUD
    {
        public bool AltimeterInMeters;
        public bool AltimeterRelativeToGroundLevel;
        public bool SpeedometerInKPH;
        public bool ShowFPS = true;
    }

    public class ChatSettings
    {
        public bool MessageSounds = true;
        public bool PauseGameInSingleplayerWhenOpen = true;
        public float MessageDisplayTimeSeconds = 12.5f;
    }

    public class ControlsSettings
    {
        public bool InvertTankTrackSteeringWhenReversing = false;
        public bool ToggleToDisableLegs = true;
        public bool InvertLegSteeringWhenReversing = true;
        public bool InvertSkiSteeringWhenReversing = true;
    }

    public class BattleEventLogSettings
    {
        public bool UseSingleColour = false;

        public ConfigableColor Colour = new ConfigableColor(65, 217, 86);
        public ConfigableColor SelfColour = new ConfigableColor(65, 139, 217);
        public bool LocalPlayerNameIsBoldText = true;

        public bool ShowEnemySpottedMessage = false;

            public int MaxLinesToDisplay = 6;

            /// <summary>
            /// Templates use %NAME% placeholders. OnPostLoad resets any template that lacks a
            /// placeholder its own default contains.
            /// </summary>
            public string PlayerDestroyedText = "%SHOOTER% destroyed %DESTROYED%";
            public string PlayerTeleportedInText = "%PLAYER% teleported in";
            public string PlayerTeleportedOutText = "%PLAYER% returned to mothership";

            /// <summary>
            /// Excluded from XML, so the settings file cannot change this text.
            /// </summary>
            [XmlIgnore]
            public string PlayerReconnectedText = "%PLAYER% reconnected to the battle";

            public string PlayerSpottedText = "%PLAYER% (%ROBOTCLASS%) spotted";
            public string PlayerSwitchedRobotText = "%PLAYER% switched to %ROBOTCLASS%";
    }

    public class CameraSettings
    {
        public bool ScreenshotResolutionDoubled = false;

        public bool DynamicCamera = false;

        public bool Camera2014 = false;
        public bool Camera2014OnlyInSpectator = false;
        /// <summary>
        /// Clamped to 0.025 through 0.95 by OnPostLoad.
        /// </summary>
        public float Camera2014_LerpSpeed = 0.175f;
    }

    public class FunSettings
    {
        public bool BlackAndWhitePostmortemCamera = false;
    }

    public class AccessibilitySettings
    {
        public float RailShakeMagnitudeMultiplier = 0f;
        public float RailShakeDurationMultiplier = 0f;

        /// <summary>
        /// Not stored in XML. It stays at 0.85 unless code sets it, and OnPostLoad holds it within
        /// 0.4 to 2.
        /// </summary>
        [XmlIgnore]
        public float CrosshairInaccuracyFeedback = 0.85f;

        public float BaseCameraShakeMagnitudeMultiplier = 1f;
        public float BaseCameraShakeDurationMultiplier = 1f;

        public float SMGShakeMagnitudeMultiplier = 0.4f;
        public float SMGShakeDurationMultiplier = 0.67f;

        public float PlasmaShakeMagnitudeMultiplier = 1f;
        public float PlasmaShakeDurationMultiplier = 1f;

        public float TeslaShakeMagnitudeMultiplier = 1f;
        public float TeslaShakeDurationMultiplier = 1f;
    }

    public class MiscSettings
    {
        public bool SpeedUpGalaxyCashEarnedScreen;

        /// <summary>
        /// Carries both NonSerialized and XmlIgnore, so it never appears in the XML file. Its
        /// in-code default is clamped to 0.1 through 3 after load.
        /// </summary>
        [NonSerialized, XmlIgnore]
        public float WorldTransitionTimeMult = 0.9667f;

        public bool ShowAdditionalOwnedCubeInfoOnCubeHint = true;

        public bool PlayExplosionSoundOnRobotDestruction = true;

        public bool EnableRailAllReloadedSound = true;

        public bool EnableZoomSounds = true;

        public bool UseAlternativeRailGroundHitSound = true;

        public bool UseAlternativePlasmaFusionShieldHitParticles = true;

        public bool LouderNanos = true;

        public RailLaserPointerSettings LaserRailPointer = new RailLaserPointerSettings();
        public class RailLaserPointerSettings
        {
            public bool RenderLaserBeamForLocalPlayer = false;
            public bool ShowLaserLightForLocalPlayer = false;
        }
    }

    public class DamageLabelSettings
    {
        public bool FlashRedOnHit;
        public bool DisplayDamageType = false;

        public float DisplayTimeSeconds = 1.25f;
    }

    public class ReplaySettings
    {
        public bool RecordReplays = true;
        public int RecordingTickrate = 25;
        public bool DecreaseRecordingQualityOfFarAwayPlayers = true;
    }

    public class MothershipSettings
    {
        [XmlIgnore]
        internal bool CubeHotbarEnabled => false;

        public bool OriginalGarageSelectorBackgroundBox;

        public RobotRepairAnimationSettings RobotRepairAnimation = new RobotRepairAnimationSettings();
        public class RobotRepairAnimationSettings
        {
            /// <summary>
            /// XmlAttribute writes Enabled as an attribute of the RobotRepairAnimation element
            /// instead of as a child element.
            /// </summary>
            [XmlAttribute]
            public bool Enabled = true;
            public float AdditionalRepairTimePerCube = 0.00675f;
        }

        public bool AutorotateCameraInGarageSelector = true;
        public float AutorotateCameraInGarageSelectorNoInputDelay = 5f;
        public float AutorotateCameraInGarageSelectorSpeed = 4f;
        public bool CameraPreviewCenteredOnCenterOfMass = true;
        public bool ShowRobotInfo = true;
        /// <summary>
        /// Movement and sprint speeds are each clamped to 0.1 through 10 after load.
        /// </summary>
        public float GarageBayMovementSpeed = 1f;
        public float GarageBaySprintSpeed = 2f;
        public CubeManipulationSettings CubeManipulation = new CubeManipulationSettings();
        public class CubeManipulationSettings
        {
            /// <summary>
            /// The place and remove start intervals are clamped to 0.2 through 5, and their
            /// accelerations to 0 through 10, by OnPostLoad.
            /// </summary>
            public float HoldToPlaceCubeIntervalStart = 0.5f;
            public float HoldToPlaceCubeIntervalAcceleration = 0.1f;
            public float HoldToPlaceCubeIntervalMax = 0.1f;

            public float HoldToRemoveCubeIntervalStart = 0.5f;
            public float HoldToRemoveCubeIntervalAcceleration = 0.1f;
            public float HoldToRemoveCubeIntervalMax = 0.01f;
        }

        public bool NoclipThroughAllCubes;

        public bool SortInventory = true;
        public bool OrganizeInventoryIntoRows = true;

        public bool HideT1ToT9Chassis = false;
        public bool HideT1ToT9Weapons = false;

        public bool CompactPaintModeGUI = false;

        public float PaintModeBucketFillChargeUpTime = 1f;
        public float PaintModeBucketFillAnimationTime = 1.5f;

        public class CubeHotbarSettings
        {
            [XmlAttribute]
            public bool Enabled = true;
        }
    }

    public class PracticeModeSettings
    {
        public bool IsNight = false;
        public bool UseNewSingleplayerMode = true;
        public bool NewSingleplayerIsTeamMode = true;
    }

    public class AnimationSettings
    {
        public bool EnableSMGCylinderRotationOnShoot = true;
    }

    public class GraphicsSettings
    {
        /// <summary>
        /// After load, BattleMaxFPS is clamped to 30 through 144 and MothershipMaxFPS to 30 through
        /// 300.
        /// </summary>
        public int BattleMaxFPS = 120;
        public int MothershipMaxFPS = 90;

        public bool EnableGodRaysInBattle = true;
        public int GodRaysMinimalQualityLevel = 4;

        public bool EnableBloomInBattle = true;
        public int BloomMinimalQualityLevel = 4;
        public float BloomIntensityMult = 1f;
        public float BloomBlurSizeMult = 1f;

        public bool EnableSunFlares = true;

        public bool UseParticleEffectLimit = true;
        public float ParticleEffectLimitMultiplier = 1f;

        public bool RenderMarsInMothership = true;
        public MothershipFloorReflectionSettings MothershipFloorReflection = new MothershipFloorReflectionSettings();
        public class MothershipFloorReflectionSettings
        {
            /// <summary>
            /// Serialized as an attribute on MothershipFloorReflection. MinimumGraphicsQuality is
            /// clamped to 0 through 5 after load.
            /// </summary>
            [XmlAttribute]
            public bool Enabled = true;
            public int MinimumGraphicsQuality = 3;
            public float ReflectionAmount = 0.12f;
            public float ReflectionDistortion = 0.07f;

        }

        public LightingSettings Lighting = new LightingSettings();
        public class LightingSettings
        {
            /// <summary>
            /// MIN_QUAL_LEVEL is the usual quality threshold for lights. MIN_QUAL_LEVEL_IMP is the
            /// stricter threshold used for impact lights when WeaponImpactLightsOnlyOnFantastic is
            /// set.
            /// </summary>
            private const int MIN_QUAL_LEVEL = 4;
            private const int MIN_QUAL_LEVEL_IMP = 5;

            /// <summary>
            /// True when the current quality level is at least 4, so level 3 gives false.
            /// </summary>
            public bool ValidateQuality() =>
                QualitySettingsUtility.qualityLevel >= MIN_QUAL_LEVEL;

            /// <summary>
            /// Same comparison as above, but with a threshold chosen by the caller.
            /// </summary>
            public bool ValidateQuality(int minimumLevel) =>
                QualitySettingsUtility.qualityLevel >= minimumLevel;

            /// <summary>
            /// Quality is only consulted while 24 or fewer lights are active. For example, quality
            /// 4 with 10 active lights gives false when WeaponImpactLightsOnlyOnFantastic is set
            /// and true when it is cleared.
            /// </summary>
            public bool ValidateQualityForWeaponImp()
            {
                // If more than 24 lights are active right now,
                // return false
                if (BlinkingLights.ActiveLightCount > 24)
                {
                    return false;
                }

                if (WeaponImpactLightsOnlyOnFantastic)
                    return QualitySettingsUtility.qualityLevel >= MIN_QUAL_LEVEL_IMP;
                else
                    return QualitySettingsUtility.qualityLevel >= MIN_QUAL_LEVEL;
            }

            public bool FusionTowerCaptureLight = true;
            public bool ReactorSupernovaLight = true;
            public bool RobotExplosionLight = true;
            public bool RespawnEffectLight = true;
            public bool SmgImpactLights = true;
            public bool PlasmaImpactLights = true;
            public bool PlasmaTrailLights = true;
            public bool RailImpactLights = true;
            public bool TeslaImpactLights = true;
            public bool WeaponImpactLightsOnlyOnFantastic = true;
        }
    }

    public class CrosshairSettings
    {
        /// <summary>
        /// When false, Apply replaces the enemy-in-range colour with DefaultColor.
        /// </summary>
        public bool UseEnemyInRangeColor = true;
        /// <summary>
        /// When false, Apply replaces the weapons-disabled colour with DefaultColor.
        /// </summary>
        public bool UseWeaponsDisabledColor = true;

        public ConfigableColorAlpha DefaultColor = ConfigableColorAlpha.FromGrayscale(0xF8, 0xFF);
        public ConfigableColorAlpha EnemyInRangeColor = new ConfigableColorAlpha(0xFF, 0x88, 0x00);
        public ConfigableColorAlpha HitColor = new ConfigableColorAlpha(0xEA, 0x00, 0x00);
        public ConfigableColorAlpha HitShieldsColor = new ConfigableColorAlpha(0x33, 0x7F, 0xFF);
        public ConfigableColorAlpha HealingColor = new ConfigableColorAlpha(0x40, 0xC0, 0x02);
        public ConfigableColorAlpha WeaponsDisabledColor = new ConfigableColorAlpha(0x94, 0x94, 0x94, 0xC0);

        // weapons
        public PlasmaCrosshair Plasma = new PlasmaCrosshair();
        public class PlasmaCrosshair
        {
            public ConfigableColorAlpha ChargingColor = new ConfigableColorAlpha(0x0A, 0x84, 0xEE);
            public ConfigableColorAlpha ChargeFinishedBlinkColor = new ConfigableColorAlpha(0xFF, 0xFF, 0xFF, 0xAA);
            public ConfigableColorAlpha IdleColor = new ConfigableColorAlpha(0x0F, 0x0F, 0x0E, 0x64);
        }

        public RailCrosshair Rail = new RailCrosshair();
        public class RailCrosshair
        {
            public ConfigableColorAlpha ChargeCellColor = new ConfigableColorAlpha(0x08, 0x85, 0xEE);
            public ConfigableColorAlpha ChargeBarGradientMinCharge = ConfigableColorAlpha.FromGrayscale(0xB4, 0xF8);
            public ConfigableColorAlpha ChargeBarGradientMidCharge = ConfigableColorAlpha.FromGrayscale(0xB4, 0xF8);
            public ConfigableColorAlpha ChargeBarGradientMaxCharge = ConfigableColorAlpha.FromGrayscale(0xB4, 0xF8);
            public ConfigableColorAlpha ChargeBarColorFullyCharged = ConfigableColorAlpha.FromGrayscale(0xD3, 0xFF);
        }

        public NanoCrosshair Nano = new NanoCrosshair();
        public class NanoCrosshair
        {
            public ConfigableColorAlpha AllyRangeIndicatorColor = new ConfigableColorAlpha(0x08, 0x85, 0xEE);
            public ConfigableColorAlpha EnemyRangeIndicatorColor = new ConfigableColorAlpha(0xDE, 0x19, 0x00);
        }

        /// <summary>
        /// Copies the configured colours into the static CrosshairColours holder. The two flag
        /// checks run last so they can overwrite values just copied with DefaultColor.
        /// </summary>
        public void Apply()
        {
            CrosshairColours.RegularColour = DefaultColor;
            CrosshairColours.EnemyIndicatorColour = EnemyInRangeColor;
            CrosshairColours.HitColour = HitColor;
            CrosshairColours.HitShieldsColour = HitShieldsColor;
            CrosshairColours.HealColour = HealingColor;
            CrosshairColours.WeaponryDisabledColor = WeaponsDisabledColor;

            CrosshairColours.PlasmaChargingColour = Plasma.ChargingColor;
            CrosshairColours.PlasmaChargeFinishedColour = Plasma.ChargeFinishedBlinkColor;
            CrosshairColours.PlasmaIdleColour = Plasma.IdleColor;

            CrosshairColours.RailChargeCellColour = Rail.ChargeCellColor;

            CrosshairColours.NanoRangeIndicatorFriendlyColor = Nano.AllyRangeIndicatorColor;
            CrosshairColours.NanoRangeIndicatorEnemyColor = Nano.EnemyRangeIndicatorColor;

            // Must follow the assignments above; if it came first, the later copy of
            // EnemyInRangeColor would overwrite this fallback.
            if (!UseEnemyInRangeColor) 
                CrosshairColours.EnemyIndicatorColour = DefaultColor;

            if (!UseWeaponsDisabledColor)
                CrosshairColours.WeaponryDisabledColor = DefaultColor;
        }
    }

    public class QualityOfLifeSettings
    {
        public bool HideCubeButtonsInInventoryIfNoneOwned = true;
        public bool HideCubeButtonsInInventoryIfNoneLeft = false;

        public bool ArmoredHeliumInMovementCategory = false;

        public bool MinimapClassicBaseIconBlinkOnCapture = true;
        public bool MinimapReactorIconBlinkOnDamage = true;
        public bool MinimapFusionTowerIconsBlinkOnDamage = true;
        public bool MinimapFusionTowerIconsRespawnAnimation = true;

        public bool FriendlyMedicIconsAreGreen = true;
    }
    
    public class PhysicsSettings
    {
        public bool RigidbodyInterpolation = true;
    }
}
