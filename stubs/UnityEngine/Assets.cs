// Stands in for the Unity engine API: asset bundles, resources and web requests (bundle and resource assets are blanks; only file:// addresses are reached).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundle : Object
	{
		// A bundle file of the player's data is a blank placeholder: a line an asset, its name and type (e.g. "ConsoleSplashScreenA Material"), a prefab's
		// then the scripts it holds (their full names), stood in on it as a placeholder's scripts are, each followed by its text fields' values (field=text).
		Dictionary<string, string[]> assets;

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path))
				return null;
			var bundle = new AssetBundle { name = Path.GetFileName(path), assets = new Dictionary<string, string[]>() };
			foreach (string[] asset in File.ReadAllLines(path).Select(line => line.Split(' ')).Where(asset => asset.Length >= 2))
				bundle.assets[asset[0]] = asset;
			return bundle;
		}
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) => new AssetBundleCreateRequest { assetBundle = new AssetBundle() };

		public Object Load(string name) => assets != null && assets.TryGetValue(name, out string[] asset) ? Load(name, typeof(Object).Assembly.GetType("UnityEngine." + asset[1])) : null;
		// Its assets are not here: an asked asset is a blank of the asked type (a prefab is a bare object outside the scene); a bundle file holds
		// only the assets it lists.
		public Object Load(string name, Type type)
		{
			if (assets != null && !assets.ContainsKey(name))
				return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				GameObject prefab = GameObject.BlankPrefab(name);
				Component script = null;
				foreach (string part in assets?[name].Skip(2) ?? Enumerable.Empty<string>())
					if (part.Split('=') is string[] field && field.Length == 2)
						script.GetType().GetField(field[0]).SetValue(script, field[1]);
					else
						script = prefab.StandIn(Type.GetType(part + ", Assembly-CSharp", true));
				return type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
			}
			Object blank;
			if (type == typeof(Material))
				blank = new Material(Shader.Find(name));
			else if (type == typeof(Texture) || type == typeof(Texture2D))
				blank = new Texture2D(2, 2);
			else if (type == typeof(Cubemap))
				blank = new Cubemap(2, TextureFormat.RGBA32, false);
			else if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				blank = (Object)Activator.CreateInstance(type);
			else
				return null;
			blank.name = name;
			return blank;
		}
		public Object[] LoadAll(Type type) => new Object[0];
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Resources
	{
		static AssetBundle resources;

		// The player's data holds its resources as a blank bundle file does (resources.assets in the data folder).
		public static Object Load(string path) => (resources ??= AssetBundle.CreateFromFile(Path.Combine(Application.dataPath, "resources.assets")))?.Load(path);
	}

	// Finishes at once: a file:// address is read from disk, any other gets an error.
	public class WWW : IDisposable, IEnumerator
	{
		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
					bytes = File.ReadAllBytes(uri.LocalPath);
				else
					error = "Cannot resolve destination host";
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public string url { get; }
		public string error { get; }
		public byte[] bytes { get; } = new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(bytes);

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public void Dispose() { }

		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() => false;
		void IEnumerator.Reset() { }
	}
}
