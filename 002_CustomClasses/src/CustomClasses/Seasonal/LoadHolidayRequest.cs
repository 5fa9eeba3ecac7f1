using System;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using Utility;

namespace CustomClasses.Seasonal
{
    /// <summary>
    /// Service request that sends "LoadHoliday". ParseData reads the int at index 0 as a
    /// SeasonalHolidayType and publishes it immediately through SeasonalContent.Submit. It stores a
    /// success callback that forwards the type to the answer, then marks itself done and fires
    /// OnComplete with true.
    /// </summary>
    internal class LoadHolidayRequest : BaseService, ILoadHolidayRequest
    {
        private event Action<bool> _onComplete;

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public LoadHolidayRequest() : base(StringCode.LOAD_HOLIDAY_ERROR) { }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            // Delegate.Combine appends, so every registered handler is invoked in registration
            // order.
            _onComplete = (Action<bool>)Delegate.Combine(_onComplete, action);
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<SeasonalHolidayType> answer)
        {
            _answer = answer;
            return this;
        }

        protected override void ParseData(Message mex)
        {
            var holidayTypeInt = mex.GetInt(0);
            // The cast has no range check; an int with no matching enum member keeps its numeric
            // value.
            SeasonalHolidayType holidayType = (SeasonalHolidayType)holidayTypeInt;
            SeasonalContent.Submit(holidayType);

            _onSuccessCallback = () =>
            {
                var castedAnswer = _answer as IServiceAnswer<SeasonalHolidayType>;
                castedAnswer?.succeed?.Invoke(holidayType);
            };

            isDone = true;
            progress = 1;

            // Always reports true here.
            _onComplete?.Invoke(true);
        }

        protected override Message SetupMessage()
        {
            return Message.Create("LoadHoliday");
        }
    }
}
