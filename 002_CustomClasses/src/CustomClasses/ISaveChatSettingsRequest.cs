using Svelto.ServiceLayer;

namespace CustomClasses
{
    interface ISaveChatSettingsRequest : IServiceRequest, IServiceRequest<SaveChatSettingsDependency>, IAnswerOnComplete
    {
    }
}
