/*
 * Downloads the table of overclocker levels through a PlayerIO message, keeps it in CacheDTO for
 * 75 minutes, and answers callers with a copy of that table. Execute checks the shared cache
 * first. A live entry is answered at once and the request completes without any network call.
 * Otherwise Execute defers to BaseService.Execute, and the overrides SetupMessage and ParseData
 * build the outgoing message and read the reply. ParseData reads each level in a fixed field
 * order, then stores the table and its expiry in CacheDTO. It puts the answer delivery in the
 * inherited _onSuccessCallback, and a -dump-oc command-line flag makes it print every parsed
 * value.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using ExitGames.Client.Photon;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal sealed class DownloadOverclockerLevelDataRequest :
        BaseService,
        IServiceRequest,
        IDownloadOverclockerLevelDataRequest
    {
        /// <summary>
        /// Scans the process arguments once, at construction. The match is case-insensitive because
        /// each argument is lowered before comparing, so -DUMP-OC also turns dumping on.
        /// </summary>
        public DownloadOverclockerLevelDataRequest() : base(StringCode.DOWNLOAD_OVERCLOCKER_LEVEL_DATA)
        {
            if (ModerationData.IsDev)
            {
                Utility.Console.Log("[" + GetType().Name + "] constructed");
            }

            //grab the command line arguments
            string[] args = Environment.GetCommandLineArgs();

            foreach (string arg in args)
            {
                //Log the OC levels retrevied from PlayerIO on data load if -dump-oc flag is present
                if (arg.ToLower().Equals("-dump-oc"))
                {
                    // The notice appears only when nothing is cached yet. A cached table that is
                    // still fresh is served by Execute without ParseData, so nothing would be
                    // dumped; the loop stops at the first match.
                    if (CacheDTO.overclockerLevelData == null)
                    {
                        Utility.Console.Log(" WILL DUMP OVERCLOCK DATA WHEN LOADED.");
                    }
                    _logData = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Multicast completion callback: OnComplete adds to it, so several listeners each receive
        /// true when TaskComplete runs.
        /// </summary>
        Action<bool> _onComplete;
        bool _logData;

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        /// <summary>
        /// Returns the request itself so subscribing can be chained with other calls.
        /// </summary>
        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, OverclockerLevelData>> answer)
        {
            _answer = answer;
            return this;
        }

        public override void Execute()
        {
            // The cache counts only while the table exists and its expiry is still in the future;
            // ParseData sets that expiry to 75 minutes after download. An expired table is
            // downloaded again and overwritten.
            if (CacheDTO.overclockerLevelData != null && CacheDTO.overclockerLevelDataExpire > DateTime.UtcNow)
            {
                if (ModerationData.IsDev)
                {
                    Utility.Console.Log("[" + GetType().Name + "] executing: cache");
                }

                // The cast yields null when no answer of this type was set; the request then still
                // completes, but nobody receives the data.
                IServiceAnswer<Dictionary<uint, OverclockerLevelData>> answer =
                    _answer as IServiceAnswer<Dictionary<uint, OverclockerLevelData>>;
                if (answer != null && answer.succeed != null)
                {
                    // Callers get a new dictionary from CopyCacheDTOData, never the cached
                    // instance itself.
                    answer.succeed(CopyCacheDTOData());
                }

                TaskComplete();
                return;
            }

            if (ModerationData.IsDev)
            {
                Utility.Console.Log("[" + GetType().Name + "] executing: download from service");
            }
            base.Execute();
        }

        protected override Message SetupMessage()
        {
            return Message.Create("LoadOverclockerLevelData");
        }

        /// <summary>
        /// Prints one named value only when -dump-oc was given. Values are widened to float, so the
        /// uint clockCyclesRequired goes through the same path.
        /// </summary>
        void Log(uint ocLevel, string name, float amount)
        {
            if (_logData)
            {
                Utility.Console.Log(string.Format("{0}: {1}", name, amount));
            }
        }

        /// <summary>
        /// Reads a flat list of values by running index i. Element 0 is the level count, and each
        /// level then takes 37 values: its key, clockCyclesRequired and 35 floats, in exactly the
        /// order below, which must match the sender. Example: with two levels the keys sit at
        /// indexes 1 and 38 and the message holds 75 values in all; reading one field out of order
        /// shifts every later value.
        /// </summary>
        protected override void ParseData(Message mex)
        {
            uint i = 0;
            var dict = new Dictionary<uint, OverclockerLevelData>();

            // A count of zero or less skips the loop and caches an empty table.
            int nLevels = mex.GetInt(i++);
            for (int j = 0; j < nLevels; j++)
            {
                uint ocLevel = mex.GetUInt(i++);

                if(_logData)
                {
                    Utility.Console.Log(string.Format(" -- OC {0} --", ocLevel));
                }

                uint clockCyclesRequired = mex.GetUInt(i++);
                Log(ocLevel, "clockCyclesRequired", clockCyclesRequired);
                float smgNearDamage = mex.GetFloat(i++);
                Log(ocLevel, "smgNearDamage", smgNearDamage);
                float smgFarDamage = mex.GetFloat(i++);
                Log(ocLevel, "smgFarDamage", smgFarDamage);
                float plasmaFireRate = mex.GetFloat(i++);
                Log(ocLevel, "plasmaFireRate", plasmaFireRate);
                float plasmaBlastRadius = mex.GetFloat(i++);
                Log(ocLevel, "plasmaBlastRadius", plasmaBlastRadius);
                float railAccuracyRecovery = mex.GetFloat(i++);
                Log(ocLevel, "railAccuracyRecovery", railAccuracyRecovery);
                float railAccuracyDecayTime = mex.GetFloat(i++);
                Log(ocLevel, "railAccuracyDecayTime", railAccuracyDecayTime);
                float railDamage = mex.GetFloat(i++);
                Log(ocLevel, "railDamage", railDamage);
                float railFireDelay = mex.GetFloat(i++);
                Log(ocLevel, "railFireDelay", railFireDelay);
                float teslaDamage = mex.GetFloat(i++);
                Log(ocLevel, "teslaDamage", teslaDamage);
                float nanoHealPower = mex.GetFloat(i++);
                Log(ocLevel, "nanoHealPower", nanoHealPower);
                float nanoDamagePower = mex.GetFloat(i++);
                Log(ocLevel, "nanoDamagePower", nanoDamagePower);
                float nanoRange = mex.GetFloat(i++);
                Log(ocLevel, "nanoRange", nanoRange);
                float wheelTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "wheelTopSpeed", wheelTopSpeed);
                float trackTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "trackTopSpeed", trackTopSpeed);
                float hoverTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "hoverTopSpeed", hoverTopSpeed);
                float hoverTopSpeedHeavy = mex.GetFloat(i++);
                Log(ocLevel, "hoverTopSpeedHeavy", hoverTopSpeedHeavy);
                float thrusterTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "thrusterTopSpeed", thrusterTopSpeed);
                float rotorTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "rotorTopSpeed", rotorTopSpeed);
                float legCarryMass = mex.GetFloat(i++);
                Log(ocLevel, "legCarryMass", legCarryMass);
                float legJumpHeight = mex.GetFloat(i++);
                Log(ocLevel, "legJumpHeight", legJumpHeight);
                float shieldRechargeTime = mex.GetFloat(i++);
                Log(ocLevel, "shieldRechargeTime", shieldRechargeTime);
                float radarRange = mex.GetFloat(i++);
                Log(ocLevel, "radarRange", radarRange);
                float radarPower = mex.GetFloat(i++);
                Log(ocLevel, "radarPower", radarPower);
                float jammerPower = mex.GetFloat(i++);
                Log(ocLevel, "jammerPower", jammerPower);
                float receiverRange = mex.GetFloat(i++);
                Log(ocLevel, "receiverRange", receiverRange);
                float musclePrpCapacity = mex.GetFloat(i++);
                float wingTopSpeed = mex.GetFloat(i++);
                Log(ocLevel, "wingTopSpeed", wingTopSpeed);
                float wingMaxCeiling = mex.GetFloat(i++);
                Log(ocLevel, "wingMaxCeiling", wingMaxCeiling);
                float plasmaDamage = mex.GetFloat(i++);
                Log(ocLevel, "plasmaDamage", plasmaDamage);
                float electroplateShield = mex.GetFloat(i++);
                Log(ocLevel, "electroplateShield", electroplateShield);
                float damageResistance = mex.GetFloat(i++);
                Log(ocLevel, "damageResistance", damageResistance);
                float legMaxLateralSpeed = mex.GetFloat(i++);
                Log(ocLevel, "legMaxLateralSpeed", legMaxLateralSpeed);
                float legMaxWorkingSpeed = mex.GetFloat(i++);
                Log(ocLevel, "legMaxWorkingSpeed", legMaxWorkingSpeed);
                float activeHeliumDragLightweight = mex.GetFloat(i++);
                Log(ocLevel, "activeHeliumDragLightweight", activeHeliumDragLightweight);
                float activeHeliumDragHeavyweight = mex.GetFloat(i++);
                Log(ocLevel, "activeHeliumDragHeavyweight", activeHeliumDragHeavyweight);

                if (_logData)
                {
                    Utility.Console.Log("\n");
                }

                // These statics are overwritten on every pass, so after the loop they hold the
                // last level read. With levels 0, 1 and 2 sent in that order, level 2's
                // electroplateShield and damageResistance remain.
                HintPopup.ShieldMultMaxOC = electroplateShield;
                HintPopup.DamageResisMultMaxOC = damageResistance;

                var data = new OverclockerLevelData (
                    clockCyclesRequired, smgNearDamage, smgFarDamage,
                    plasmaFireRate, plasmaBlastRadius, railAccuracyRecovery,
                    railAccuracyDecayTime, railDamage, railFireDelay, teslaDamage,
                    nanoHealPower, nanoDamagePower, nanoRange, wheelTopSpeed, trackTopSpeed,
                    hoverTopSpeed, hoverTopSpeedHeavy, thrusterTopSpeed, rotorTopSpeed,
                    legCarryMass, legJumpHeight, shieldRechargeTime,
                    radarRange, radarPower, jammerPower, receiverRange, musclePrpCapacity,
                    wingTopSpeed, wingMaxCeiling, plasmaDamage, electroplateShield, damageResistance,
                    legMaxLateralSpeed, legMaxWorkingSpeed, activeHeliumDragLightweight, activeHeliumDragHeavyweight);
                // Dictionary.Add throws ArgumentException if the same level key arrives twice,
                // which aborts parsing before the cache is replaced.
                dict.Add(ocLevel, data);
            }
            // The cache is replaced as a whole, and only after every level has parsed.
            CacheDTO.overclockerLevelData = dict;
            // The answer is not called here. Its delivery is stored in the inherited
            // _onSuccessCallback, and it copies from CacheDTO at the moment it runs.
            _onSuccessCallback = () =>
            {
                IServiceAnswer<Dictionary<uint, OverclockerLevelData>> answer =
                    _answer as IServiceAnswer<Dictionary<uint, OverclockerLevelData>>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(CopyCacheDTOData());
                }
            };
            // 1.25 hours is 75 minutes; within that window Execute answers from the cache instead
            // of downloading.
            CacheDTO.overclockerLevelDataExpire = DateTime.UtcNow + TimeSpan.FromHours(1.25);
            // Completion is signalled here, inside ParseData, while the answer waits in
            // _onSuccessCallback.
            TaskComplete();
        }

        /// <summary>
        /// Builds a fresh dictionary, passing each cached entry through the OverclockerLevelData
        /// constructor that takes an existing instance, so callers can add or remove keys without
        /// touching the cache. CacheDTO.overclockerLevelData must be non-null, since iterating null
        /// throws NullReferenceException.
        /// </summary>
        internal static Dictionary<uint, OverclockerLevelData> CopyCacheDTOData()
        {
            var ocCopy = new Dictionary<uint, OverclockerLevelData>();
            foreach (var ocEntry in CacheDTO.overclockerLevelData)
            {
                ocCopy.Add(ocEntry.Key, new OverclockerLevelData(ocEntry.Value));
            }

            return ocCopy;
        }

        /// <summary>
        /// Marks the task finished and reports success to every OnComplete listener; it always
        /// passes true.
        /// </summary>
        void TaskComplete()
        {
            isDone = true;
            progress = 1;
            if (_onComplete != null)
            {
                _onComplete(true);
            }
        }
    }
}
