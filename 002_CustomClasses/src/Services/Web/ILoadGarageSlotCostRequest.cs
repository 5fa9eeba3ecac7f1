using Svelto.ServiceLayer;

namespace Services.Web
{
    internal interface ILoadGarageSlotCostRequest : IServiceRequest, IAnswerOnComplete<GarageSlotCostAnswer>
    {
    }
}
