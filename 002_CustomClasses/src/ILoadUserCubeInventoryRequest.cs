using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadUserCubeInventoryRequest : IServiceRequest, IAnswerOnComplete<Dictionary<uint, uint>>
{
}
