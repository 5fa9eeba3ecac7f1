/*
 * Loads the single-player AI configuration for one tier and caches each result in
 * CacheDTO.singleplayerData at position tier - 1. Inject sets the tier, capped at 10, and must run
 * before Execute. Execute answers with SingleplayerData.EmptyData when the new practice mode is
 * off, and with the cached entry when IsCacheValid finds one. Otherwise it lets the base send the
 * tier to the server. ParseData decodes the reply in a fixed field order, stores it in the cache,
 * and then prepares _onSuccessCallback to answer and complete the task.
 */
using System;
using PlayerIOClient;
using Svelto.Tasks;
using Services.Web.Internal;

using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Svelto.ServiceLayer
{
    internal sealed class LoadSingleplayerDataRequest : Services.Web.BaseService, ILoadSingleplayerDataRequest
    {
        public new bool isDone { get; private set; }
        public new float progress { get; private set; }

        private Action<bool>  _onComplete;
        
        private int _tier;

        /// <summary>
        /// This is the number of escalator floats in the reply header, and it has to match the
        /// server's layout or every later index shifts.
        /// </summary>
        private const int ESCALATOR_DATA_LENGTH = 6;

        public LoadSingleplayerDataRequest() : base(StringCode.SINGLEPLAYER_DATA_ERROR) { }

        public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<SingleplayerData> answer)
        {
            _answer = answer;
            return this;
        }

        public void Inject(int tier)
        {
            _tier = tier;

            // Only the upper end is clamped, so 12 becomes 10 and uses slot 9. A tier below 1
            // makes tier - 1 negative, and the cache lookup throws.
            if (_tier > 10)
            {
                _tier = 10;
            }
        }

        protected override Message SetupMessage()
        {
            Message msg = Message.Create(WebServices.LoadSingleplayerData);
            msg.Add(_tier);
            
            return msg;
        }

        public override void Execute()
        {
            //If the new SP mode is not active, return the basic SingleplayerData.EmptyData data.
            if (!Config.Current.PracticeMode.UseNewSingleplayerMode)
            {
                var answer = _answer as IServiceAnswer<SingleplayerData>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(SingleplayerData.EmptyData);
                }
                TaskComplete();
                return;
            }
            // The feature flag is checked before the cache, so cached data is ignored while the
            // new mode is off.
            if(IsCacheValid(_tier))
            {
                var answer = _answer as IServiceAnswer<SingleplayerData>;
                if(answer != null && answer.succeed != null)
                    answer.succeed(CacheDTO.singleplayerData[_tier - 1]);
                
                TaskComplete();
                return;
            }
            
            base.Execute();
        }
        
        protected override void ParseData(Message mex)
        {   
            // Header layout: index 0 is the session number, 1 to 6 the escalator values, 7 the
            // money factor, 8 the matchup retries, 9 the next machine delay and 10 the slot count.
            // The first AI slot therefore starts at index 11.
            uint index = 0;

            uint sessionNumber = mex.GetUInt(index++);
            
            float[] escalatorData = new float[ESCALATOR_DATA_LENGTH];

            for (int i = 0; i < ESCALATOR_DATA_LENGTH; i++)
            {
                escalatorData[i] = mex.GetFloat(index++);
            }
            
            float moneyFactor = mex.GetFloat(index++);
            uint matchupRetries = mex.GetUInt(index++);
            uint nextMachineDelay = mex.GetUInt(index++);

            int aiSlotsCount = mex.GetInt(index++);
            var aiSlots = new System.Collections.Generic.List<SingleplayerData.AIMachine>();
            var altAISlots = new System.Collections.Generic.List<SingleplayerData.AIMachine>();

            for (int i = 0; i < aiSlotsCount; i++)
            {
                Simulation.AIShootingInfo shootingInfo = new Simulation.AIShootingInfo();
                // Each slot holds ten values, or eleven for megabots, read in exactly this order.
                // The extra weapon category comes right after the alt flag.
                string declaredId = mex.GetString(index++);

                RobotClass robotClass = (RobotClass)mex.GetInt(index++);
                WeaponCategory weaponCategory = RobotClassUtility.GetWeaponCategory (robotClass);

                byte[] compressedBuild = mex.GetByteArray(index++);

                MachineModel machineModel = WebService.Models.KK91CompressedMachineModel.BuildMachineModel(compressedBuild);

                bool isAlt = mex.GetBoolean(index++);

                // Megabots replace the category derived from their class with one sent by the
                // server.
                if (robotClass == RobotClass.MegabotGround || robotClass == RobotClass.MegabotFlier)
                {
                    weaponCategory = (WeaponCategory)mex.GetInt(index++);
                }

                float followTargetWithinRanges = mex.GetFloat(index++);
                float shootWithinDegrees = mex.GetFloat(index++);
                float modifier = mex.GetFloat(index++);

                float escalatorLosePercent = mex.GetFloat(index++);
                float escalatorRespawnHealthThreshold = mex.GetFloat(index++);

                // A negative lose percent is treated as 0, and a negative respawn health threshold
                // as infinity, so -1 becomes PositiveInfinity.
                if (escalatorLosePercent < 0.0f)
                {
                    escalatorLosePercent = 0.0f;
                }

                if (escalatorRespawnHealthThreshold < 0.0f)
                {
                    escalatorRespawnHealthThreshold = float.PositiveInfinity;
                }

                int botRespawnDelay = mex.GetInt(index++);

                shootingInfo.FollowTargetWithinRanges = followTargetWithinRanges;
                shootingInfo.ShootWithinDegrees = shootWithinDegrees;
                // Line of sight is always required, whatever the reply says.
                shootingInfo.RequireLineOfSightToFindTarget = true;
                shootingInfo.modifier = modifier;

                var aiMachine = new SingleplayerData.AIMachine(
                    declaredId, robotClass, weaponCategory, machineModel, shootingInfo, botRespawnDelay, 
                    new EscalatorBoundsData(escalatorLosePercent, escalatorRespawnHealthThreshold));

                // Alt machines go into a separate list, and each list keeps the server's order
                // within its group.
                if (isAlt)
                {
                    altAISlots.Add(aiMachine);
                }
                else
                {
                    aiSlots.Add(aiMachine);
                }
            }

            // The cache is written during parsing, before the success callback runs, so
            // IsCacheValid reports true from this point on.
            CacheDTO.singleplayerData[_tier - 1] = new SingleplayerData(_tier,
                sessionNumber, escalatorData, moneyFactor, matchupRetries, nextMachineDelay, aiSlots.ToArray(), altAISlots.ToArray());

            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<SingleplayerData>;
                if (answer != null && answer.succeed != null)
                    answer.succeed(CacheDTO.singleplayerData[_tier - 1]);

                TaskComplete();
            };
        }

        private void TaskComplete()
        {
            isDone = true;
            progress = 1;

            if (_onComplete != null)
                _onComplete(true);
        }

        /// <summary>
        /// Applies the same cap of 10 as Inject, so a check for tier 12 looks at the tier-10 slot.
        /// </summary>
        internal static bool IsCacheValid(int tier)
        {
            if (tier > 10)
            {
                tier = 10;
            }
            return CacheDTO.singleplayerData[tier - 1] != null;
        }
    }
}
