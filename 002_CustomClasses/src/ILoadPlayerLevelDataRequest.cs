using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadPlayerLevelDataRequest : IServiceRequest, IAnswerOnComplete<List<LevelUpData>>
{
}
