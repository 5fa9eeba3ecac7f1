/*
 * Loads lobby carousel images as textures and hands each one to a callback. Initialize resolves
 * the server address and starts UpdateImages. UpdateImages first loads images from the local
 * custom folder, then downloads an XML list and, through CreateCarousel and DownloadCarouselImage,
 * loads each listed image from the local cache or the network. _usedFiles collects the image names
 * seen in this pass so CleanUp can delete cache files that were not listed. Deinitialize destroys
 * the loaded textures and drops the callback.
 */
using Svelto.DataStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Utility;
using Console = Utility.Console;

internal sealed class LobbyCarouselController
{
    private const string IMAGE_LIST_FILENAME = "/carousel.xml";

    private string DataAddress = "";

    private string _localCacheFolder = "../Data/LobbyCache";

    // list of images that were already saved locally. We use this to prevent
    // custom images from being removed automatically
    private List<string> _usedFiles = new List<string>();

    private FasterList<Texture2D> _loadedTextures = new FasterList<Texture2D>();

    private Action<Texture2D> _onTextureLoaded;

    public LobbyCarouselController(Action<Texture2D> onTextureLoaded)
    {
        _onTextureLoaded = onTextureLoaded;
    }

    public void Initialize()
    {
        if (ServEnv.Exists())
        {
            // A null result is turned into an empty string so the ToLower call and later
            // concatenations work.
            ServEnv.TryGetValue("LobbyCarouselUrl", out DataAddress);
            DataAddress = DataAddress ?? "";

            // On the live environment an address containing /dev is cleared unless
            // ModerationData.IsDev is set.
            if (PlayerIOUtility.Instance.isLiveEnvironment)
            {
                if (DataAddress.ToLower().Contains("/dev"))
                {
                    if (!CustomClasses.ModerationData.IsDev)
                    {
                        DataAddress = "";
                    }
                }
            }
        }

        TaskRunner.Instance.RunManaged(UpdateImages());
    }

    internal void Deinitialize()
    {
        foreach (var image in _loadedTextures)
        {
            GameObject.Destroy(image);
        }

        _loadedTextures.Clear();
        _loadedTextures = null;
        _onTextureLoaded = null;
    }

    IEnumerator UpdateImages()
    {
        // A newly created custom folder has nothing in it, so scanning is skipped.
        if(!Directory.Exists(GetLocalCustomFolder()))
        {
            DirectoryUtil.CreateDirectoryAndLog(GetLocalCustomFolder());
        }
        else
        {
            var files = Directory.GetFiles(GetLocalCustomFolder());

            for (int i = 0; i < files.Length; ++i)
            {
                // Each file has its own try block, so one unreadable image is logged and the loop
                // moves on.
                try
                {
                    var file = files[i];

                    if (IsValidImage(file))
                    {
                        if (File.Exists(file))
                        {
                            _usedFiles.Add(file);

                            byte[] bytes = File.ReadAllBytes(file);
                            // The 2x2 size is only a starting size; LoadImage resizes the texture
                            // to the decoded image.
                            Texture2D texture = new Texture2D(2, 2, TextureFormat.DXT5, false);
                            texture.LoadImage(bytes);
                            texture.name = FastConcatUtility.FastConcat("AdvertTex_custom_", Path.GetFileName(file));

                            _loadedTextures.Add(texture);
                            _onTextureLoaded?.Invoke(texture);
                        }
                    }
                    else Console.LogError($"File {file} is not a valid image file. Please use a .png or .jpg image instead");
                }
                catch (Exception ex) { Console.LogError(ex); }

                // Yields a frame between files to spread decoding over several frames.
                yield return WaitCache.WaitForEndOfFrame();
            }
        }
       
        using (var rss = new WWW(DataAddress + IMAGE_LIST_FILENAME))
        {
            yield return rss;
            if (rss.error != null)
            {
                Console.LogError($"Error downloading lobby images: {rss.error}");
            }
            else
            {
                // The cache listing is taken before downloading; without a search option GetFiles
                // is not recursive, so files in the custom subfolder are not in it.
                string[] files = Directory.Exists(GetLocalCacheFolder()) ? Directory.GetFiles(GetLocalCacheFolder(), "*.*") : new string[0];
                // CleanUp must run after CreateCarousel has filled _usedFiles, or every cached
                // image would count as unused and be deleted.
                yield return CreateCarousel(rss.text);
                CleanUp(files);
            }
        }

        Console.SystemLog($"[{GetType().Name}] loading complete, loaded {_loadedTextures.Count} textures");
    }

    /// <summary>
    /// Deletes each listed file whose name is not in _usedFiles; only the file name is compared,
    /// not the full path.
    /// </summary>
    private void CleanUp(string[] currentFiles)
    {
        for (int i = 0; i < currentFiles.Length; ++i)
        {
            string f = Path.GetFileName(currentFiles[i]);

            if(!f.ToLower().Contains("/custom/"))
            {
                if (!_usedFiles.Contains(f))
                {
                    File.Delete(currentFiles[i]);
                }
            }
        }
    }

    private IEnumerator CreateCarousel(string text)
    {
        var _rssFile = new XmlDocument();
        // With no resolver, external resources referenced by the XML are not fetched.
        _rssFile.XmlResolver = null;
        _rssFile.LoadXml(text);

        // Every image element anywhere in the document is processed, one download at a time.
        XmlNodeList docAd = _rssFile.SelectNodes("//image");

        foreach (XmlNode node in docAd)
        {
            yield return DownloadCarouselImage(node);
        }
    }

    private IEnumerator DownloadCarouselImage(XmlNode node)
    {
        // A url element of promo/banner.png gives the cache file banner.png, so two urls that
        // share a file name map to one cache file.
        string imageURL = $"{DataAddress}/img/{node.SelectSingleNode("url").InnerText}";
        string fileName = Path.GetFileName(imageURL);
        string cachedFilePath = $"{GetLocalCacheFolder()}/{fileName}";

        // those paths are used to download the data from the server.
        // The url for the file (ig: img/file.png) is added here to be used when cleaning us the
        // local folder and removing unused or outdated images
        _usedFiles.Add(fileName);

        // An existing cached file is loaded as is; the network is only used for names not yet
        // cached.
        if (File.Exists(cachedFilePath))
        {
            byte[] bytes = File.ReadAllBytes(cachedFilePath);
            Texture2D texture = new Texture2D(2, 2, TextureFormat.DXT5, false);
            texture.LoadImage(bytes);
            texture.name = FastConcatUtility.FastConcat("AdvertTex_cache_", Path.GetFileName(cachedFilePath));
            _loadedTextures.Add(texture);
            _onTextureLoaded?.Invoke(texture);
        }
        else
        {
            using (WWW www = new WWW(imageURL))
            {
                yield return www;

                // On a failed download nothing is cached or reported, and the name stays in
                // _usedFiles.
                if (www.error == null)
                {
                    if (!Directory.Exists(GetLocalCacheFolder()))
                    {
                        DirectoryUtil.CreateDirectoryAndLog(GetLocalCacheFolder());
                    }

                    File.WriteAllBytes(cachedFilePath, www.bytes);
                    Texture2D texture = www.texture;
                    texture.name = FastConcatUtility.FastConcat("AdvertTex_net_", Path.GetFileName(cachedFilePath));
                    _loadedTextures.Add(texture);
                    _onTextureLoaded?.Invoke(texture);
                }
            }
        }
    }

    // verify image files that will be saved locally to prevent issues with the images
    public bool IsValidImage(string path)
    {
        // The check is case-sensitive, so a name ending in .PNG is rejected.
        return path.EndsWith(".jpg") || path.EndsWith(".jpeg") || path.EndsWith(".png");
    }

    private string GetLocalCacheFolder()
    {
        // _localCacheFolder starts with .., so the cache sits beside the data folder rather than
        // inside it.
        return Application.dataPath + "/" + _localCacheFolder;
    }

    private string GetLocalCustomFolder()
    {
        return Application.dataPath + "/" + _localCacheFolder + "/custom";
    }
}
