using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadSpecialItemListRequest : IServiceRequest, IAnswerOnComplete<Dictionary<uint, SpecialItemListData>>
{
}
