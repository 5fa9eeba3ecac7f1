using System.IO;
using Services.Local;

/// <summary>
/// Writes the hint progress bytes to the local file and keeps them in the cache.
/// </summary>
sealed class SaveHintProgressRequest : ISaveHintProgressRequest
{
    byte[] _hintProgress;

    public void Inject(byte[] dependency)
    {
        _hintProgress = dependency;
    }

    public void Execute()
    {
        CacheDTO.hintProgresses = _hintProgress;

        try
        {
            File.WriteAllBytes(HintProgressInfo.FilePath, _hintProgress);
        }
        catch (IOException e)
        {
            Utility.Console.LogError(e);
        }
    }
}
