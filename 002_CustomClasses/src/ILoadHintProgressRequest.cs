using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadHintProgressRequest : IServiceRequest, IAnswerOnComplete<List<byte>>
{
}
