using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface IGetBossBattleTierRequest : IServiceRequest, IServiceRequest<List<string>>, IAnswerOnComplete<uint>
{
}
