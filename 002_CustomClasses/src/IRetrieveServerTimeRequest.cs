using System;
using Svelto.ServiceLayer;

internal interface IRetrieveServerTimeRequest : IServiceRequest, IAnswerOnComplete<DateTime>
{
}
