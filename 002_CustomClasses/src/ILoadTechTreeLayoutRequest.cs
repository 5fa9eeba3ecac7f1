using Svelto.Tasks;
using System.Collections.Generic;
using Svelto.ServiceLayer;

internal interface ILoadTechTreeLayoutRequest : IServiceRequest, IAnswerOnComplete<Dictionary<CubeTypeID, TechTreeNode>>, ITask
{
}
