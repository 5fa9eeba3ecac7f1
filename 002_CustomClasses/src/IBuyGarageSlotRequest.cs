/*
 * Service request for buying a garage slot, answered on completion with a BuyGarageSlotResponse.
 */
using Svelto.ServiceLayer;

internal interface IBuyGarageSlotRequest : IServiceRequest, IAnswerOnComplete<BuyGarageSlotResponse>
{
    void UseRobopointMethod();
}
