using Svelto.ServiceLayer;

namespace Services.Local
{
    interface IGetGameStartAudioRequest : IServiceRequest, IAnswerOnComplete<string>
    {
    }
}
