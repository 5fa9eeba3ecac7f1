using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;

sealed class LoadChatIgnoresRequest : BaseService, ILoadChatIgnoresRequest
{
    public LoadChatIgnoresRequest() : base(StringCode.LOAD_CHAT_IGNORES) { }

    public IServiceRequest SetAnswer(IServiceAnswer<List<string>> answer)
    {
        _answer = answer;
        return this;
    }

    protected override Message SetupMessage()
    {
        return Message.Create(WebServices.LoadChatIgnores);
    }

    protected override void ParseData(Message mex)
    {
        uint index = 0;
        int count = mex.GetInt(index++);
        var ignores = new List<string>(count);
        for (int i = 0; i < count; i++)
            ignores.Add(mex.GetString(index++));

        _onSuccessCallback = () =>
        {
            var answer = _answer as IServiceAnswer<List<string>>;
            if (answer != null && answer.succeed != null)
                answer.succeed(ignores);
        };
    }
}
