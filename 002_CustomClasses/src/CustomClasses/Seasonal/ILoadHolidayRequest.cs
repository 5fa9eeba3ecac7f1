using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses.Seasonal
{
    interface ILoadHolidayRequest : IServiceRequest, IAnswerOnComplete<SeasonalHolidayType>, IAbstractTask
    {
    }
}
