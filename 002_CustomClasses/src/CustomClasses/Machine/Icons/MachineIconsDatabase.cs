/*
 * Loads, stores and shares per-slot garage icon textures. A lookup checks this instance's map
 * first, then the static MachineIconsCache, then a PNG in a per-environment, per-player folder,
 * and finally a defaults folder. Whatever is found passes through SubmitIcon, which either copies
 * pixels into the texture already held for that slot or adopts the new texture in both maps and
 * raises OnCreateNewIcon. On framework destruction, only textures whose slot is no longer in the
 * static cache are destroyed.
 */
namespace CustomClasses.Machine.Icons;

using System;
using System.Collections.Generic;
using System.IO;
using Svelto.Context;
using UnityEngine;
using Utility;

internal class MachineIconsDatabase : IWaitForFrameworkDestruction
{
	public const int TEXTURE_WIDTH = 166;
	public const int TEXTURE_HEIGHT = 120;

	/// <summary>
	/// Resolution order is a server-environment override key, then "live" on the live environment,
	/// then the short environment id; the result becomes a folder name.
	/// </summary>
	string Environment
	{
		get
		{
			//for testing purpose we can set a server-side environment that will override all (normally it calculates it from short environment id)
			if (ServEnv.Exists() && ServEnv.TryGetValue("GarageIconDbEnvironment", out string value))
			{
				return value;
			}

			if (PlayerIOUtility.Instance.isLiveEnvironment)
			{
				return "live";
			}

			return PlayerIOUtility.Instance.ShortEnvironmentId;
		}
	}

	public string FolderPath
	{
		// For example, the live environment with player P resolves to <persistent
		// path>/GarageSlots/live/P.
		get { return PersistentDataFolder.path + "/GarageSlots/" + Environment + "/" + PlayerIOUtility.Instance.MyPlayerName; }
	}

	public string DefaultsFolderPath
	{
		get { return AssetsFolder.texturesPath + "/GUI/GarageSlotDefaults"; }
	}

	/// <summary>
	/// Textures this instance references, by slot, checked before the static cache and disk.
	/// </summary>
	Dictionary<uint, Texture2D> _iconPerSlot = new();
	
	public void ValidateFolder()
	{
		string filepath = FolderPath;
		if (!Directory.Exists(filepath))
		{
			DirectoryUtil.CreateDirectoryAndLog(filepath);
		}
	}

	public bool FolderExists()
	{
		return Directory.Exists(FolderPath);
	}

	/// <summary>
	/// An existing slot texture is overwritten in place, resized first if its dimensions differ, so
	/// existing references to it see the new image. The incoming texture is destroyed only on
	/// request. Otherwise the incoming texture itself is adopted.
	/// </summary>
	public void SubmitIcon(uint slot, Texture2D newTexture, bool destroyIfTextureWasCopied)
	{
		if (_iconPerSlot.TryGetValue(slot, out var oldIcon))
		{
			if (newTexture.width != oldIcon.width || newTexture.height != oldIcon.height)
			{
				oldIcon.Resize(newTexture.width, newTexture.height);
			}

			oldIcon.SetPixels(newTexture.GetPixels());
			oldIcon.Apply();
			
			if (destroyIfTextureWasCopied)
			{
				UnityEngine.Object.Destroy(newTexture);
				newTexture = null;
			}
		}
		else
		{
			newTexture.Apply();
			_iconPerSlot[slot] = newTexture;
			MachineIconsCache.Add(slot, newTexture);

			// A listener exception is logged instead of thrown, so the icon stays registered.
			try
			{
				OnCreateNewIcon?.Invoke(slot, newTexture);
			}
			catch (Exception e)
			{
				Utility.Console.LogError(e);
			}
		}
	}

	public bool HasIcon(uint slot)
	{
		return _iconPerSlot.ContainsKey(slot);
	}

	/// <summary>
	/// Loads nothing; it checks memory, then the player file, then the default file, and flags
	/// whether the hit came from defaults.
	/// </summary>
	public bool HasIconOrFileExistsForSlot(uint slot, out bool existingIconIsDefault)
	{
		existingIconIsDefault = false;
		
		if (_iconPerSlot.ContainsKey(slot))
		{
			return true;
		}

		string playerSpecificIconPath = FastConcatUtility.FastConcat(FolderPath, "/slot", slot.ToString(), ".png");
		string defaultIconPath = FastConcatUtility.FastConcat(DefaultsFolderPath, "/slot", slot.ToString(), ".png");

		if (File.Exists(playerSpecificIconPath))
		{
			existingIconIsDefault = false;
			return true;
		}

		if (File.Exists(defaultIconPath))
		{
			existingIconIsDefault = true;
			return true;
		}
		
		return false;
	}

	public bool TryGetIcon(uint slot, out Texture2D icon)
	{
		if (_iconPerSlot.TryGetValue(slot, out icon))
		{
			return true;
		}

		// The cached texture goes through SubmitIcon's new-icon branch, because the slot is not in
		// _iconPerSlot yet, so OnCreateNewIcon fires.
		if (MachineIconsCache.TryGet(slot, out icon))
		{
			SubmitIcon(slot, icon, false);
			return icon != null;
		}

		// Without the player folder nothing is loaded, not even a default icon.
		if (!FolderExists())
		{
			Utility.Console.Log(
				$"Garage icons folder not set up yet - skip loading icon for {slot}");
			return false;
		}

		string playerSpecificIconPath = FastConcatUtility.FastConcat(FolderPath, "/slot", slot.ToString(), ".png");
		string defaultIconPath = FastConcatUtility.FastConcat(DefaultsFolderPath, "/slot", slot.ToString(), ".png");
		
		string actualPathToUse = null;

		if (File.Exists(playerSpecificIconPath))
		{
			actualPathToUse = playerSpecificIconPath;
		} else if (File.Exists(defaultIconPath))
		{
			actualPathToUse = defaultIconPath;
		}

		if (actualPathToUse != null)
		{
			byte[] img = File.ReadAllBytes(actualPathToUse);
			// The 2x2 size is only an initial value; LoadImage replaces it with the PNG's
			// dimensions.
			icon = new(2, 2, TextureFormat.RGB24, false);
			icon.LoadImage(img);
			SubmitIcon(slot, icon, false);
			return true;
		}

		return false;
	}

	public void OnFrameworkDestroyed()
	{
		// A texture whose slot is still in the static cache is left alive, because the cache keeps
		// using it.
		foreach (var iconAndSlot in _iconPerSlot)
		{
			uint slot = iconAndSlot.Key;
			Texture2D icon = iconAndSlot.Value;
			if (!MachineIconsCache.Contains(slot))
			{
				//it was loaded from file - destroy it
				UnityEngine.Object.Destroy(icon);
			}
		}
		_iconPerSlot.Clear();
	}

	public event Action<uint, Texture2D> OnCreateNewIcon;
}
