/*
 * Describes one file entry from the server: the path its patch is fetched from, plus two byte
 * flags, where any nonzero rd means redownload and any nonzero rem means removal.
 */
using System;

[Serializable]
public class FileUpdateInfo
{
    public string path { get; set; } = String.Empty;

    public byte rd { get; set; }

    public byte rem { get; set; }

    public bool NeedsRedownload()
    {
        return rd != 0;
    }

    public bool IsRemoveRequest()
    {
        return rem != 0;
    }

    public FileUpdateInfo(bool removing)
    {
        rem = removing ? (byte)1 : (byte)0;
    }
    public FileUpdateInfo(string path, bool redownload)
    {
        this.path = path;
        rd = redownload ? (byte)1 : (byte)0;
    }

    public FileUpdateInfo()
    {

    }
}
