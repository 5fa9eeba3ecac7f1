/*
 * Runs a single managed coroutine started by Initialize. Each texture is passed to the load
 * callback as it arrives and is kept so that Deinitialize can destroy it. The completion callback
 * runs when the coroutine ends, even if the list download failed. After the list is processed,
 * cached files whose names were not used in this run are deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Svelto.DataStructures;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.Mothership
{
	/// <summary>
	/// This controller loads the images to be shown on the garage advert screens.
	/// Local images from the /custom folder are loaded first, then the remote image list is downloaded
	/// and each listed image is taken from the local cache or downloaded into it.
	/// </summary>
	internal sealed class GarageAdvertScreenController
	{
		/// <summary>
		/// Filled from the GarageScreenUrl setting. The list is fetched from this address plus
		/// IMAGE_LIST_FILENAME, and images from it plus "/img/".
		/// </summary>
		private string DataAddress                                          = "";
		/// <summary>
		/// Relative to Application.dataPath.
		/// </summary>
		private string _localCacheFolder                                    = "../Data/GarageScreenCache";
		private const string IMAGE_LIST_FILENAME                            = "/garage_screen.xml";

		//Used files are not deleted during the cleanup process
		private List<string>                        _usedFiles              = new List<string>();
		private FasterList<Texture2D>               _loadedTextures         = new FasterList<Texture2D>();
		private Action<Texture2D>                   _onTextureLoaded;
		private Action                              _onLoadingComplete;

		public GarageAdvertScreenController(Action<Texture2D> onTextureLoaded, Action onLoadingComplete)
		{
			_onTextureLoaded    = onTextureLoaded;
			_onLoadingComplete  = onLoadingComplete;
		}

		public void Initialize()
		{
			if (ServEnv.Exists())
			{
				// The setting may be absent, so a null value becomes empty before the ToLower call
				// below.
				ServEnv.TryGetValue("GarageScreenUrl", out DataAddress);
				DataAddress = DataAddress ?? "";

				// On a live environment, a dev address is cleared unless ModerationData marks the
				// user as dev.
				if (PlayerIOUtility.Instance.isLiveEnvironment && DataAddress.ToLower().Contains("/dev") && !ModerationData.IsDev)
				{
					DataAddress = "";
				}
			}

            TaskRunner.Instance.RunManaged(UpdateImages());
		}

        /// <summary>
        /// Destroys every loaded texture and drops the list; _onLoadingComplete is kept.
        /// </summary>
        internal void Deinitialize()
        {
            foreach (var t in _loadedTextures)
            {
                UnityEngine.Object.Destroy(t);
            }

            _loadedTextures.Clear();
            _loadedTextures = null;
            _onTextureLoaded = null;
        }

		private IEnumerator UpdateImages()
		{
			// The folder is scanned only if it already existed, since a newly created one is
			// empty.
			if (!Directory.Exists(GetLocalCustomFolder()))
			{
				DirectoryUtil.CreateDirectoryAndLog(GetLocalCustomFolder());
			}
			else
			{
				var images = Directory.GetFiles(GetLocalCustomFolder());
				foreach (var img in images)
				{
					try
					{
						if (IsValidImage(img))
						{
                            if (File.Exists(img))
                            {
                                _usedFiles.Add(img);

                                var texData = File.ReadAllBytes(img);
                                // LoadImage resizes the texture to match the decoded image.
                                var tex = new Texture2D(4, 2, TextureFormat.DXT5, false);
                                tex.LoadImage(texData);
                                tex.name = FastConcatUtility.FastConcat("ScreenTex_custom_", Path.GetFileName(img));
                                _loadedTextures.Add(tex);
                                _onTextureLoaded?.Invoke(tex);
                            }
						}
						else
						{
							Utility.Console.LogError("File " + img + " is not a valid image file. Please use a .png or .jpg image instead");
						}
					}
					catch (Exception _)
					{
                        Utility.Console.LogError(_);
					}

					// Yields once per file, so decoding a large folder is spread over frames.
					yield return WaitCache.WaitForEndOfFrame();
				}
			}

			using (var www = new WWW(DataAddress + IMAGE_LIST_FILENAME))
			{
				yield return www;

				if (www.error == null)
				{
                    // The cache is listed before downloading, so files written during this run are
                    // never deleted.
                    var cachedFiles = !Directory.Exists(GetLocalCacheFolder()) ? new string[0] : Directory.GetFiles(GetLocalCacheFolder(), "*.*");

					yield return CreateCarousel(www.text);

                    CleanUp(cachedFiles);
				}
				else
				{
					Utility.Console.LogError("Error downloading garage screen images: " + www.error);
				}
			}

			Utility.Console.SystemLog(string.Format("[{0}] loading complete, loaded {1} textures", GetType().Name, _loadedTextures.Count));

			_onLoadingComplete?.Invoke();
		}

        private void CleanUp(string[] currentFiles)
        {
            for (int i = 0; i < currentFiles.Length; i++)
            {
                var fileName = Path.GetFileName(currentFiles[i]);

                //Keep custom files as well as used files for the moment
                if (fileName.ToLower().Contains("/custom/") || _usedFiles.Contains(fileName)) continue;

                // Only names recorded in _usedFiles survive, so cache file foo.png stays when the
                // list named img/foo.png.
                File.Delete(currentFiles[i]);
            }
        }

        private IEnumerator CreateCarousel(string text)
		{
			var xmlDoc = new XmlDocument();
			// With no resolver, external entities referenced by the downloaded list are not
			// fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(text);

			// Takes every image element at any depth, waiting for each download before starting
			// the next.
			var imageList = xmlDoc.SelectNodes("//image");
			foreach (XmlNode node in imageList)
			{
                yield return DownloadCarouselImage(node);
			}
		}

		private IEnumerator DownloadCarouselImage(XmlNode node)
		{
			// Each image node needs a url child. Its file name is the cache key, so url "a/b.png"
			// is cached as "b.png".
			var url = DataAddress + "/img/" + node.SelectSingleNode("url").InnerText;
			var fileName = Path.GetFileName(url);
            var cachedFilePath = GetLocalCacheFolder() + "/" + fileName;

            // Recorded for CleanUp whether the image comes from the cache or the network.
            _usedFiles.Add(fileName);

			if (File.Exists(cachedFilePath))
			{
                var texData = File.ReadAllBytes(cachedFilePath);
                var tex = new Texture2D(4, 2, TextureFormat.DXT5, false);
                tex.LoadImage(texData);
				tex.name = FastConcatUtility.FastConcat("ScreenTex_cache_", Path.GetFileName(cachedFilePath));
                _loadedTextures.Add(tex);
                _onTextureLoaded?.Invoke(tex);
			}
			else
			{
				using (var www = new WWW(url))
				{
					yield return www;

					if (www.error == null)
					{
						if (!Directory.Exists(GetLocalCacheFolder()))
						{
							DirectoryUtil.CreateDirectoryAndLog(GetLocalCacheFolder());
						}

                        // The raw bytes are written to the cache, so the next run loads them from
                        // disk.
                        File.WriteAllBytes(cachedFilePath, www.bytes);
						var tex = www.texture;
						tex.name = FastConcatUtility.FastConcat("ScreenTex_net_", Path.GetFileName(cachedFilePath));
                        _loadedTextures.Add(tex);
                        _onTextureLoaded?.Invoke(tex);
					}
				}
			}
		}

		public bool IsValidImage(string path)
		{
			// A case-sensitive suffix check, so "photo.PNG" is rejected.
			return path.EndsWith(".jpg") || path.EndsWith(".jpeg") || path.EndsWith(".png");
		}

		private string GetLocalCacheFolder()
		{
			return Application.dataPath + "/" + _localCacheFolder;
		}

		private string GetLocalCustomFolder()
		{
			// The custom folder is a subfolder of the cache folder.
			return Application.dataPath + "/" + _localCacheFolder + "/custom";
		}
	}
}
