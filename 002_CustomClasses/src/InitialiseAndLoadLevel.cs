using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CustomClasses;
using CustomClasses.Mothership.CubeDescriptions;
using CustomClasses.Mothership.CubeTags;
using Services.Local;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// After login: brings the game's asset bundles up to date (unpacking the compressed ones),
/// loads the local data and the bundles, and then opens the mothership.
/// </summary>
internal static class InitialiseAndLoadLevel
{
	const string BUNDLE_EXTENSION = ".unity3d";

	/// <summary>
	/// onFailed is told when a bundle does not load, and the mothership is then not opened.
	/// skipLoadedBundles leaves out bundles already loaded in this session.
	/// </summary>
	public static void StartLoadGame(Action<ServiceBehaviour> onFailed, bool skipLoadedBundles, GenericLoadingScreen loadingScreen)
	{
		TaskRunner.Instance.Run(LoadGame(onFailed, skipLoadedBundles, loadingScreen));
	}

	// The local data the mothership takes over: Config.xml and the cube tag and description files.
	internal static SerialTaskCollection LoadLocalData()
	{
		WebStorageRequestFactory requests = new WebStorageRequestFactory();
		SerialTaskCollection localData = new SerialTaskCollection();
		localData.Add(requests.Create<ILoadLocalConfigRequest>());
		localData.Add(requests.Create<ILoadCubeTagDataRequest>());
		localData.Add(requests.Create<ILoadCubeDescriptionDataRequest>());
		return localData;
	}

	static IEnumerator LoadGame(Action<ServiceBehaviour> onFailed, bool skipLoadedBundles, GenericLoadingScreen loadingScreen)
	{
		SetText(loadingScreen, StringCode.LOGIN_STEP_TEXT_1);
		List<string> bundles = FindBundles(skipLoadedBundles);

		SerialTaskCollection decompression = CompressedFileUnpacker.SetupBundleDecompressionTasks(bundles, loadingScreen);
		if (decompression != null)
			yield return decompression;

		SetText(loadingScreen, StringCode.LOGIN_STEP_TEXT_2);
		yield return LoadLocalData();

		SetText(loadingScreen, StringCode.LOGIN_STEP_TEXT_3);
		yield return null;

		bool failed = false;
		LoadMultipleAssetBundlesRequest request = new LoadMultipleAssetBundlesRequest();
		request.Inject(bundles);
		request.SetAnswer(new ServiceAnswer<List<AssetBundle>>(loaded => { }, behaviour =>
		{
			failed = true;
			onFailed(behaviour);
		}));
		try
		{
			request.Execute();
		}
		catch (Exception e)
		{
			// The request has already reported the failure; the exception only stops the loading.
			Utility.Console.LogError(e);
		}
		if (failed)
			yield break;

		SetText(loadingScreen, StringCode.LOGIN_STEP_TEXT_5);
		yield return null;

		SceneManager.LoadScene(WorldSwitching.MOTHERSHIP_SCENE);
	}

	/// <summary>
	/// Every bundle in assetbundles/, and those that only exist compressed in assetbundles/compressed/.
	/// </summary>
	static List<string> FindBundles(bool skipLoadedBundles)
	{
		string folder = Application.dataPath.Remove(Application.dataPath.LastIndexOf('/')) + "/assetbundles/";
		List<string> bundles = new List<string>();
		if (Directory.Exists(folder))
		{
			foreach (string path in Directory.GetFiles(folder, "*" + BUNDLE_EXTENSION))
				bundles.Add(path.Replace('\\', '/'));
		}

		string compressedFolder = folder + "compressed/";
		if (Directory.Exists(compressedFolder))
		{
			foreach (string path in Directory.GetFiles(compressedFolder, "*" + CompressedFile.CompressedBundleExtension))
			{
				string bundle = folder + Path.GetFileName(path).Replace(CompressedFile.CompressedBundleExtension, BUNDLE_EXTENSION);
				if (!bundles.Contains(bundle))
					bundles.Add(bundle);
			}
		}

		if (skipLoadedBundles)
			bundles.RemoveAll(path => AssetBundleContainer.HasBundle(Path.GetFileNameWithoutExtension(path)));

		return bundles;
	}

	static void SetText(GenericLoadingScreen loadingScreen, StringCode step)
	{
		if (loadingScreen != null)
			loadingScreen.text = StringTableBase<StringTable>.Instance.GetBody(step);
	}
}
