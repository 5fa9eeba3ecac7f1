using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadChatIgnoresRequest : IServiceRequest, IAnswerOnComplete<List<string>>
{
}
