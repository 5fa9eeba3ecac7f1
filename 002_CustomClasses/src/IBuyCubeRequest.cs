using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface IBuyCubeRequest : IServiceRequest, IServiceRequest<Dictionary<uint, uint>>, IAnswerOnComplete<BuyCubesResult>
{
}
