using System.Collections.Generic;
using System.IO;
using Services.Local;
using Svelto.ServiceLayer;

/// <summary>
/// Reads the hint progress bytes from the local file once and answers from the cache after that;
/// no file yet means no progress.
/// </summary>
sealed class LoadHintProgressRequest : ILoadHintProgressRequest
{
    IServiceAnswer<List<byte>> _answer;

    public IServiceRequest SetAnswer(IServiceAnswer<List<byte>> answer)
    {
        _answer = answer;
        return this;
    }

    public void Execute()
    {
        if (CacheDTO.hintProgresses == null)
        {
            string path = HintProgressInfo.FilePath;
            CacheDTO.hintProgresses = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        if (_answer != null && _answer.succeed != null)
            _answer.succeed(new List<byte>(CacheDTO.hintProgresses));
    }
}
