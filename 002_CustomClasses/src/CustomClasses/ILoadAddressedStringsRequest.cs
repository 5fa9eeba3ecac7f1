using System.Collections.Generic;
using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses
{
    interface ILoadAddressedStringsRequest : IServiceRequest, IAnswerOnComplete<Dictionary<int, string>>, IAbstractTask
    {
    }
}
