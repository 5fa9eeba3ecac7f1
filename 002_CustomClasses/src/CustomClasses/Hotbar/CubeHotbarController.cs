using Fabric;

namespace CustomClasses.Hotbar;

using System;
using System.Collections.Generic;
using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Controls the ingame functionality of the cube hotbar.
/// </summary>
internal class CubeHotbarController : ITickable, IInitialize
{
	const int SLOT_COUNT = 9;
	const int PAGE_COUNT = 9;
	/// <summary>
	/// Nine pages of nine slots stored flat; page p, slot s lives at p * 9 + s, so page 2 slot 4 is
	/// index 22. A null entry means the slot is empty.
	/// </summary>
	CubeTypeID?[] _cubeTypes = new CubeTypeID?[SLOT_COUNT * PAGE_COUNT];
	/// <summary>
	/// Set to true if the currently active slot has no cube. False otherwise.
	/// </summary>
	bool _technicallyNoSlotSelected;
	int _currentPage;
	int _currentSlot;
	CubeHotbar _hotbar;
	/// <summary>
	/// True when we're switching slots manually
	/// (from mouse scroll or clicking an icon). Used to avoid feedback loop with ICubeHolder.OnSelectedCubeChanged
	/// </summary>
	bool _switchingSlot;

	[Inject]
	internal ICubeInventory cubeInventory {private get; set;}
	[Inject]
	internal ICubeHolder cubeHolder {private get; set;}
	[Inject]
	internal InputController input {private get; set;}

	public void OnDependenciesInjected()
	{
		
	}

	/// <summary>
	/// Only refreshes counts for slots on the visible page; slots on other pages get their counts
	/// when their page is shown.
	/// </summary>
	void OnCubesInInventoryChanged(CubeTypeID id, uint cubeCount)
	{
		var arrayIndexes = GetArrayIndexesForPage(_currentPage);
		for (int i = 0; i < arrayIndexes.Count; i++)
		{
			if (_cubeTypes[arrayIndexes[i]] == id)
			{
				_hotbar.SetCubeCount(i, cubeCount);
			}
		}
	}

	void SelectedCubeChanged(CubeTypeID id)
	{
		// early exit if triggered from hotbar
		if (_switchingSlot)
		{
			return;
		}

		// early exit on right mouse button click (place cube)
		bool placeCubeClick = Input.GetMouseButtonUp(1);
		// Early exit on middle mouse button click (pick cube).
		bool pickCubeClick = Input.GetMouseButtonUp(2);
		
		// Placing or picking a cube changes the held cube without meaning a slot change, so the
		// highlighted slot is left as it was.
		if (placeCubeClick || pickCubeClick)
		{ 
			return;
		}
		    
		// find index we've selected
		List<int> arrayIndexes = GetArrayIndexesForPage(_currentPage);
		// Picks the first slot on the current page holding that cube; if the same cube sits in
		// several slots, later ones are never selected this way.
		for (int i = 0; i < arrayIndexes.Count; i++)
		{
			// see if index matches
			if (_cubeTypes[arrayIndexes[i]] == id)
			{
				_hotbar.OnSlotSelected(i);
				_hotbar.SetCubeCount(i, cubeInventory.GetCubeLeftCount(id));
				_technicallyNoSlotSelected = false;
				_currentSlot = i;
				return;
			}
		}
		// if nothing is selected
		_technicallyNoSlotSelected = true;
		// -1 tells the hotbar to highlight no slot.
		_hotbar.OnSlotSelected(-1);
	}

	internal void SetHotbar(CubeHotbar hotbar)
	{
		_hotbar = hotbar;

		// Event handlers are added on every call, so calling this twice would run each handler
		// twice per event.
		cubeHolder.OnCubeSelectedChanged+=SelectedCubeChanged;
		cubeInventory.OnCubeCountChanged+=OnCubesInInventoryChanged;
		_hotbar.SetActivePage(_currentPage);
		_hotbar.OnSlotSelected(_currentSlot);
	}
	
	/// <summary>
	/// Returns whether the given cube is the one saved in the current slot.
	/// </summary>
	public bool IsCubeInCurrentSlot(CubeTypeID? cube)
	{
		var savedCube = _cubeTypes[GetArrayIndex(_currentPage, _currentSlot)];
		// Null and non-null never match; two nulls count as a match, so an empty slot matches a
		// null argument.
		if (savedCube.HasValue != cube.HasValue)
		{
			return false;
		}
		if (!savedCube.HasValue)
		{
			// if both have no value, they are the same
			return true;
		}

		return savedCube.Value == cube.Value;
	}

	public bool IsCurrentSlotEmpty()
	{
		return IsCubeInCurrentSlot(null);
	}
	
	/// <summary>
	/// Puts the given cube in the selected slot, or in the first empty slot if no slot is selected.
	/// </summary>
	public void SetCubeInSelectedSlot(CubeTypeID? id)
	{
		int newSlotIndex;

		if (!_technicallyNoSlotSelected)
		{
			newSlotIndex = _currentSlot;
		}
		else
		{
			// With no slot selected, the cube goes into the first empty slot, or slot 0 when the
			// page is full, and that slot becomes selected first.
			newSlotIndex = FindNextEmptySlotOrDefaultSlot();
			OnAction(newSlotIndex, false);
		}

		_cubeTypes[GetArrayIndex(_currentPage, newSlotIndex)] = id;
		_hotbar.SetCubeIcon(id, newSlotIndex);

		if (id.HasValue)
		{
			_hotbar.SetCubeCount(newSlotIndex, cubeInventory.GetCubeLeftCount(id.Value));
		}
		else
		{
			_hotbar.SetCubeCount(newSlotIndex, null);
		}
	}
    
	public void ProgressToNextSlot()
	{
		if (_technicallyNoSlotSelected)
		{
			return;
		}

		// Stops at the last slot; it never wraps or moves on to the next page.
		if (_currentSlot + 1 < SLOT_COUNT)
		{
			OnAction(_currentSlot + 1, false);
		}
	}
	
	int FindNextEmptySlotOrDefaultSlot()
	{
		// find the first slot in the array that has null as cube.
		List<int> arrayIndexes = GetArrayIndexesForPage(_currentPage);
		int i = 0;
		foreach (int value in arrayIndexes)
		{
			if (!_cubeTypes[value].HasValue)
			{
				return i;
			}
			i++;
		}
		// A full page falls back to slot 0, which is then overwritten.
		return 0;
	}

	public void Tick(float deltaSec)
	{
		if (!input.Enabled)
		{
			return;
		}
		
		// Reads the hotbar, so SetHotbar must have run before the first tick.
		if (!_hotbar.inputAllowed)
		{
			return;
		}
		// Left Control plus a number key switches to that page instead of selecting a slot.
		bool ctrlPressed = Input.GetKey(KeyCode.LeftControl);
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			OnAction(0, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			OnAction(1, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			OnAction(2, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			OnAction(3, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			OnAction(4, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			OnAction(5, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			OnAction(6, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			OnAction(7, ctrlPressed);
		}
		else if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			OnAction(8, ctrlPressed);
		}
	}

	public void OnAction(int idx, bool isPageSwitch)
	{
		if (isPageSwitch)
		{
			if (_currentPage == idx)
			{
				return;
			}

			Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 1.35f); // play sound if ctrl
			_currentPage = idx;
			_hotbar.SetActivePage(idx);
			// A page switch keeps _currentSlot but clears the selection, so the next placed cube
			// goes to an empty slot on the new page.
			_technicallyNoSlotSelected = true;

			List<int> arrayIndexes = GetArrayIndexesForPage(idx);

			for (int i = 0; i < arrayIndexes.Count; i++)
			{
				CubeTypeID? cubeTypeID = _cubeTypes[arrayIndexes[i]];
				_hotbar.SetCubeIcon(cubeTypeID, i);

				if (cubeTypeID.HasValue)
				{
					_hotbar.SetCubeCount(i, cubeInventory.GetCubeLeftCount(cubeTypeID.Value));
				}
				else
				{
					_hotbar.SetCubeCount(i, null);
				}
			}

			return;
		}

		if (_currentSlot == idx && !_technicallyNoSlotSelected)
		{
			return;
		}

		Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.GUIClick, 1.5f);
		// Guards SelectedCubeChanged while selectedCubeID is set below, so the hotbar does not
		// react to its own change.
		_switchingSlot = true;

		// get the hotbar array index
		CubeTypeID? cubeTypeID2 = _cubeTypes[GetArrayIndex(_currentPage, idx)];


		// set the new cube type, if any
		if (cubeTypeID2.HasValue)
		{
			// Selecting an empty slot leaves the held cube unchanged.
			cubeHolder.selectedCubeID = cubeTypeID2.Value;
		}

		_currentSlot = idx;
		_hotbar.OnSlotSelected(idx);
		_technicallyNoSlotSelected = false;
		_switchingSlot = false;
	}
	
	int GetArrayIndex(int page, int slot)
	{
		// Only the upper bound is checked; a negative page or slot is not rejected here.
		if (page > PAGE_COUNT - 1)
		{
			throw new IndexOutOfRangeException($"Page index out of range. max: {PAGE_COUNT - 1}, got {page}");
		}

		if (slot > SLOT_COUNT - 1)
		{
			throw new IndexOutOfRangeException($"Slot index out of range. max: {SLOT_COUNT - 1}, got {slot}");
		}

		return page * SLOT_COUNT + slot;
	}

	List<int> GetArrayIndexesForPage(int page)
	{
		if (page > PAGE_COUNT - 1)
		{
			throw new IndexOutOfRangeException($"Page index out of range. max: {PAGE_COUNT - 1}, got {page}");
		}

		var list = new List<int>();
		
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			list.Add(GetArrayIndex(page, i));
		}

		return list;
	}
}
