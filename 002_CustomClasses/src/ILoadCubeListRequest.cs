using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadCubeListRequest : IServiceRequest, IAnswerOnComplete<Dictionary<CubeTypeID, CubeListData>>
{
}
