/*
 * Fetches one overclocker advancement record through a PlayerIO message and caches it in CacheDTO
 * for one hour. Callers are answered with a new OverclockerAdvancementData built from the cached
 * one. Execute serves a fresh cache directly. Otherwise it defers to BaseService.Execute, with
 * SetupMessage naming the message and ParseData reading twelve unsigned values in a fixed order.
 */
using System;
using CustomClasses;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.Tasks;

namespace Svelto.ServiceLayer
{
    internal sealed class LoadOverclockerAdvancementData :
        BaseService,
        IServiceRequest,
        ILoadOverclockerAdvancementData
    {
        Action<bool> _onComplete;

        public LoadOverclockerAdvancementData() : base(StringCode.LOAD_OVERCLOCKER_ADVANCMENT_DATA)
        {
        }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<OverclockerAdvancementData> answer)
        {
            _answer = answer;
            return this;
        }

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public override void Execute()
        {
            // Both the record and an expiry still in the future are required; ParseData sets that
            // expiry one hour after each download.
            if (CacheDTO.overclockerAdvancementData != null &&
                CacheDTO.overclockerAdvancementDataExpire > DateTime.UtcNow)
            {
                if (ModerationData.IsDev)
                {
                    Utility.Console.Log("[" + GetType().Name + "] executing: cache");
                }

                IServiceAnswer<OverclockerAdvancementData> answer = _answer as IServiceAnswer<OverclockerAdvancementData>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new OverclockerAdvancementData(CacheDTO.overclockerAdvancementData));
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
            return Message.Create("LoadOverclockerAdvancementData");
        }

        /// <summary>
        /// Values are read by position, indexes 0 to 11; the last read uses i without incrementing
        /// because nothing follows. Reordering any line shifts every later field.
        /// </summary>
        protected override void ParseData(Message mex)
        {
            uint i = 0;
            uint generalXPMulti = mex.GetUInt(i++);
            uint load_tank_xp_dmg_multiplier = mex.GetUInt(i++);
            uint load_tank_xp_dmg_thresh_1 = mex.GetUInt(i++);
            uint load_tank_xp_dmg_thresh_2 = mex.GetUInt(i++);
            uint load_tank_xp_dmg_thresh_off_1 = mex.GetUInt(i++);
            uint load_tank_xp_dmg_thresh_off_2 = mex.GetUInt(i++);
            uint load_tank_xp_supp_multiplier = mex.GetUInt(i++);
            uint load_tank_xp_supp_thresh_1 = mex.GetUInt(i++);
            uint load_tank_xp_supp_thresh_2 = mex.GetUInt(i++);
            uint load_tank_xp_supp_thresh_off_1 = mex.GetUInt(i++);
            uint load_tank_xp_supp_thresh_off_2 = mex.GetUInt(i++);
            uint partOfLoadMultiplier = mex.GetUInt(i);

            OverclockerAdvancementData dto = new OverclockerAdvancementData(generalXPMulti, load_tank_xp_dmg_multiplier,
                load_tank_xp_dmg_thresh_1, load_tank_xp_dmg_thresh_2, load_tank_xp_dmg_thresh_off_1,
                load_tank_xp_dmg_thresh_off_2, load_tank_xp_supp_multiplier, load_tank_xp_supp_thresh_1,
                load_tank_xp_supp_thresh_2, load_tank_xp_supp_thresh_off_1, load_tank_xp_supp_thresh_off_2,
                partOfLoadMultiplier);

            // The cache is written before the callback is stored. The callback builds its answer
            // from CacheDTO when it runs, rather than from dto.
            CacheDTO.overclockerAdvancementData = dto;
            // Unlike the cache path, completion happens only inside this stored callback, so
            // isDone stays false until the inherited _onSuccessCallback is invoked.
            _onSuccessCallback = () =>
            {
                IServiceAnswer<OverclockerAdvancementData> answer = _answer as IServiceAnswer<OverclockerAdvancementData>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new OverclockerAdvancementData(CacheDTO.overclockerAdvancementData));
                }
                TaskComplete();
            };
            CacheDTO.overclockerAdvancementDataExpire = DateTime.UtcNow + TimeSpan.FromHours(1);
        }

        /// <summary>
        /// Always reports success to every OnComplete listener.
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
