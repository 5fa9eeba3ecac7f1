/*
 * Saves the chat language, chat-enabled flag and filter flag under per-player keys in persistent
 * settings. Inject must supply the data before Execute runs. The success callback runs only when
 * the stored answer is an IServiceAnswer, and it runs before Save writes the settings.
 */
using Svelto.ServiceLayer;

namespace CustomClasses
{
    class SaveChatSettingsLocalRequest : ISaveChatSettingsRequest
    {
        public void Execute()
        {
            PersistentSettings.SetString(LocalChatDataKeys.GetChatLanguageKey(), _data.language);
            PersistentSettings.SetBool(LocalChatDataKeys.GetChatEnabledKey(), _data.enabled);
            PersistentSettings.SetBool(LocalChatDataKeys.GetFilterEnabledKey(), _data.filterEnabled);

            IServiceAnswer answer = _answer as IServiceAnswer;
            if (answer != null)
            {
                if (answer.succeed != null)
                    answer.succeed();
            }
            PersistentSettings.Save();
        }

        public void Inject(SaveChatSettingsDependency dependency)
        {
            _data = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer answer)
        {
            _answer = answer;
            return this;
        }

        private IServiceFailedAnswer _answer;
        private SaveChatSettingsDependency _data;
    }
}
