/*
 * Sets up the login screen on Awake. It fades in a randomly chosen splash image and turns a button
 * found by name into a link to a Discord invite, or hides it. The invite URL comes from the server
 * environment, and the logo from a PNG under the textures path. The splash comes from a random
 * asset bundle next to the data folder unless -oldsplash is given. The bundle and logo texture are
 * kept in fields so OnDestroy can release them.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using CustomClasses;

namespace CustomClasses.Login
{
	internal sealed class SplashScreenHandler : MonoBehaviour
	{
		const float FADE_IN_TIME = 2.5f;

		AssetBundle _bundle;
		private Texture2D _discordTexture;

		void Awake()
		{
			var textures = FindObjectsOfType<UITexture>();
			var buttons = FindObjectsOfType<UIButton>();
			foreach(UITexture texture in textures)
			{
				if(texture.gameObject.name == "Texture splash screen")
				{
					// The texture starts hidden, and the coroutine raises its alpha.
					texture.alpha = 0;
					TaskRunner.Instance.RunManaged(LoadSplashTask(texture));
					break;
				}
			}
			foreach(UIButton button in buttons)
			{
				if(button.gameObject.name == "Overwolf_button")
				{
					UpdateDiscordButton(button);
					break;
				}
			}

		}

		void UpdateDiscordButton(UIButton button)
		{
			ServEnv.TryGetValue("DiscordInviteUrl", out string url);
			// A missing value or "none" in any letter case hides the button.
			if(string.IsNullOrEmpty(url) || StringUtil.EqualsIgnoreCase(url, "none"))
			{
				button.gameObject.SetActive(false);
				return;
			}

			var linkButton = button.gameObject.GetComponent<OpenURLOnButtonConfirm>();
			linkButton.url = url;

			var ls = button.gameObject.GetComponentsInChildren<UILabel>();
			foreach(var l in ls)
			{
				if(l.name == "Label_Login")
				{
					l.text = "JOIN THE\n DISCORD COMMUNITY";
				}
				if(l.name == "Label_Login white")
				{
					l.text = "RC 15 PROJECT";
				}
			}

			// change image

			string bundleLoc;

			bundleLoc = $"{AssetsFolder.texturesPath}/GUI/DiscordLogo.png";
			if(File.Exists(bundleLoc))
			{
				// new image
				var data = File.ReadAllBytes(bundleLoc);
				_discordTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				_discordTexture.LoadImage(data);

				// find off UISprites
				var sprites = button.gameObject.GetComponentsInChildren<UISprite>();
				foreach(var s in sprites)
				{
					// Destroy is deferred to the end of the frame, so the sprite's size and depth
					// can still be copied below.
					Destroy(s);
					// The highlight sprite is only removed. Every other sprite is replaced by a
					// texture with the same width and depth at 75% height.
					if(s.gameObject.name == "Highlight colour")
						continue;

					// add new UITexture component with same settings
					var tex = s.gameObject.AddComponent<UITexture>();
					tex.mainTexture = _discordTexture;
					tex.width = s.width;
					tex.height = (int)(s.height * 0.75f);
					tex.depth = s.depth;
				}
			}
			else
			{
				Utility.Console.LogError("Failed to find " + bundleLoc);
				var sprites = button.gameObject.GetComponentsInChildren<UISprite>();
				foreach(var s in sprites)
				{
					Destroy(s);
				}
			}
		}

		IEnumerator LoadSplashTask(UITexture tex)
		{
			var args = Environment.GetCommandLineArgs();
			if(!args.Contains("-oldsplash"))
			{
				// Bundle loading
				string bundleLoc = Application.dataPath.Remove(Application.dataPath.LastIndexOf('/')) + "/assetbundles/splash/";

				var dir = new DirectoryInfo(bundleLoc);
				var files = dir.GetFiles("*.unity3d");
				// Example: with 3 bundles, r falls in 0–23 and r % 3 picks one of them.
				int r = UnityEngine.Random.Range(0, files.Length * 8);
				string bundleName = files[r % files.Length].Name;
				bundleLoc += bundleName;

				AssetBundle result = null;
				yield return AssetBundleUtility.LoadBundleAsyncTask(bundleLoc, delegate (AssetBundle loadedAB)
				{
					result = loadedAB;
				}, storeBundle: true);

				if(result != null)
				{
					_bundle = result;

					// select random sprite
					var all = result.LoadAll(typeof(Texture2D));
					int count = all.Length;
					int index = UnityEngine.Random.Range(0, count * 64) % count;
					var tex2d = all[index];

					// new method (uitexture)
					tex.mainTexture = tex2d as Texture2D;
				}
				else
				{
					Utility.Console.LogError("Splash Screen bundle not found.");
				}
			}
			else
			{
				Utility.Console.Log("Showing old Splash Screen");
				yield return WaitCache.WaitForEndOfFrame();
			}


			float alpha = 0;
			while(alpha < 1)
			{
				alpha += Time.deltaTime / FADE_IN_TIME;
				// This is an ease-out curve: a linear alpha of 0.5 shows as 1 − 0.25 = 0.75. The
				// fade lasts about 2.5 s and runs on the old-splash path too.
				float inverseAlpha = 1 - alpha;
				inverseAlpha *= inverseAlpha;
				float shaderAlpha = 1f - inverseAlpha;
				tex.alpha = Mathf.Clamp01(shaderAlpha);
				yield return null;
			}
		}

		void OnDestroy()
		{
			if(_bundle != null)
			{
				// Passing true also unloads the splash texture loaded from the bundle.
				_bundle.Unload(true);
			}
			if(_discordTexture != null)
			{
				Destroy(_discordTexture);
			}
		}
	}
}
