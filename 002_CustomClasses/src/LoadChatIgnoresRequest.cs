using System.Collections.Generic;
using PlayerIOClient;

sealed class LoadChatIgnoresRequest : ResultRequest<List<string>>, ILoadChatIgnoresRequest
{
    public LoadChatIgnoresRequest() : base(StringCode.LOAD_CHAT_IGNORES) { }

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

        AnswerOnSuccess(ignores);
    }
}
