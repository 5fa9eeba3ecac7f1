/*
 * Keeps per-player numeric modifiers and notifies listeners when they change.
 * PlayerModifierContainer routes each call by player id to that player's PlayerModifierData, and
 * records set and remove operations to the replay recorder while it is recording.
 * PlayerModifierData keeps named entries keyed by the hash of the reference name. On each change
 * it recomputes per-modifier totals from all entries and calls the listeners for the changed
 * modifier id. A modifier id with no entries reads as 1.
 */
using System.Collections.Generic;
using System;
using CustomClasses.ReplaySystem;
using Svelto.Context;
using Svelto.IoC;
using CustomClasses.ReplaySystem.Events;

internal class PlayerModifierContainer : Svelto.IoC.IInitialize, Svelto.Context.IWaitForFrameworkDestruction
{
    [Inject(true)]
	private IReplayRecorder recorder { get; set; }

	public void OnDependenciesInjected() { }

	/// <summary>
	/// Gives each registered player's data its close call when the framework shuts down.
	/// </summary>
	public void OnFrameworkDestroyed()
	{
		foreach (KeyValuePair<int, PlayerModifierData> data in this._dataDict)
		{
			data.Value.OnClose();
		}
	}

	internal void SetModifier(int playerId, int modifierId, string referenceName, float modifierValue)
	{
        try
        {
            // Recording failures are caught and logged, so the modifier is still applied below.
            if (this.recorder.IsRecording)
                this.recorder.RecordEvent(new ModifierSetEvent(playerId, modifierId, referenceName, modifierValue), -1);
        }
        catch (Exception ex)
        {
            Utility.Console.LogError(ex);
        }

		// The player must have been registered first; an unknown id makes the dictionary indexer
		// throw KeyNotFoundException.
		this._dataDict[playerId].SetModifier(modifierId, referenceName, modifierValue);
	}

	internal void RemoveModifier(int playerId, string referenceName)
	{
        try
        {
            if (this.recorder.IsRecording)
                this.recorder.RecordEvent(new ModifierRemoveEvent(playerId, referenceName), -1);
        }
        catch (Exception ex)
        {
            Utility.Console.LogError(ex);
        }

		int num;
		this._dataDict[playerId].RemoveModifier(referenceName, out num);
	}

	/// <summary>
	/// Returns 1 for a modifier id that has no entries.
	/// </summary>
	internal float GetModifierValue(int playerId, int modifierId)
	{
		float result;
		this._dataDict[playerId].GetModifier(modifierId, out result);
		return result;
	}

	internal void RegisterPlayer(int playerId)
	{
		// Registering the same id twice throws, because Dictionary.Add rejects duplicate keys.
		this._dataDict.Add(playerId, new PlayerModifierData());
	}

	internal void UnregisterPlayer(int playerId)
	{
		this._dataDict[playerId].OnClose();
		this._dataDict.Remove(playerId);
	}

	internal void AddListener(int playerId, int modifierId, OnModifierChanged a, bool callOnRegister = false)
	{
		if (playerId < 0)
		{
			// This only logs; the lookup below still runs with the given id.
			Utility.Console.LogError(string.Format("[PlayerModifierContainer] Attempted to AddListener for player {0} which is not a valid player id, must be positive.", playerId));
		}
		this._dataDict[playerId].AddListener(modifierId, a, callOnRegister);
	}

	internal void RemoveListener(int playerId, int modifierId, OnModifierChanged a)
	{
		if (playerId < 0)
		{
			Utility.Console.LogError(string.Format("[PlayerModifierContainer] Attempted to RemoveListener from player {0} which is not a valid player id, must be positive.", playerId));
		}
		this._dataDict[playerId].RemoveListener(modifierId, a);
	}

	private Dictionary<int, PlayerModifierData> _dataDict = new Dictionary<int, PlayerModifierData>();
}

internal class PlayerModifierData
{
    internal void AddListener(int modId, OnModifierChanged listener, bool callOnRegister)
    {
        List<OnModifierChanged> list;
        // Several listeners can share a modifier id; the list is created when the first listener
        // arrives.
        if (this._listeners.TryGetValue(modId, out list))
        {
            list.Add(listener);
        }
        else
        {
            this._listeners.Add(modId, new List<OnModifierChanged>
            {
                listener
            });
        }
        // With callOnRegister, the new listener is called at once with the current total, or with
        // 1 when the id has no entries. A null listener is stored but not called.
        if (callOnRegister)
        {
            float num;
            if (this._totalModifiers.TryGetValue(modId, out num))
            {
                OnModifierChanged onModifierChanged = listener;
                if (onModifierChanged == null)
                {
                    return;
                }
                onModifierChanged(modId, num);
            }
            else
            {
                OnModifierChanged onModifierChanged2 = listener;
                if (onModifierChanged2 == null)
                {
                    return;
                }
                onModifierChanged2(modId, 1f);
            }
        }
    }

    internal void RemoveListener(int modId, OnModifierChanged listener)
    {
        List<OnModifierChanged> list;
        if (this._listeners.TryGetValue(modId, out list))
        {
            list.Remove(listener);
        }
    }

    private void UpdateModifiers()
    {
        // Totals are rebuilt from scratch from every entry, so removed entries drop out without
        // any subtraction.
        this._totalModifiers.Clear();
        foreach (KeyValuePair<int, PlayerModifierData.Entry> keyValuePair in this._entries)
        {
            this.InternalAdd(keyValuePair.Value.modifierId, keyValuePair.Value.value);
        }
    }

    private void NotifyListeners(int modifierId)
    {
        List<OnModifierChanged> list;
        if (this._listeners.TryGetValue(modifierId, out list))
        {
            foreach (OnModifierChanged onModifierChanged in list)
            {
                float num;
                if (this._totalModifiers.TryGetValue(modifierId, out num))
                {
                    onModifierChanged(modifierId, num);
                }
                else
                {
                    // Ids whose entries were all removed report 1, matching the default in
                    // GetModifier.
                    onModifierChanged(modifierId, 1f);
                }
            }
        }
    }

    /// <summary>
    /// The first value for an id is stored as 1 + value and later values are added, so a total is 1
    /// plus the sum. For example, entries 0.2 and 0.3 give 1.2, then 1.5.
    /// </summary>
    private void InternalAdd(int modId, float value)
    {
        if (this._totalModifiers.ContainsKey(modId))
        {
            Dictionary<int, float> totalModifiers = this._totalModifiers;
            int key = modId;
            totalModifiers[key] += value;
            return;
        }
        this._totalModifiers.Add(modId, 1f + value);
    }

    internal void SetModifier(int modifierId, string referenceName, float value)
    {
        int hashCode = referenceName.GetHashCode();
        PlayerModifierData.Entry entry;
        // A reference name already used for a different modifier id is ignored. Setting an
        // unchanged value returns without notifying listeners.
        if (this._entries.TryGetValue(hashCode, out entry))
        {
            if (entry.modifierId != modifierId)
            {
                return;
            }
            if (entry.value == value)
            {
                return;
            }
            entry.value = value;
            // Entry is a struct, so the changed copy must be written back into the dictionary.
            this._entries[hashCode] = entry;
        }
        else
        {
            this._entries.Add(hashCode, new PlayerModifierData.Entry(modifierId, value));
        }
        this.UpdateModifiers();
        this.NotifyListeners(modifierId);
    }

    /// <summary>
    /// modifierId is -1 when the name had no entry. Otherwise the totals are rebuilt and the
    /// listeners of the removed entry's id are notified.
    /// </summary>
    internal void RemoveModifier(string referenceName, out int modifierId)
    {
        modifierId = -1;
        int hashCode = referenceName.GetHashCode();
        PlayerModifierData.Entry entry;
        if (this._entries.TryGetValue(hashCode, out entry))
        {
            this._entries.Remove(hashCode);
            this.UpdateModifiers();
            this.NotifyListeners(entry.modifierId);
            modifierId = entry.modifierId;
        }
    }

    internal void GetModifier(int id, out float value)
    {
        if (!this._totalModifiers.TryGetValue(id, out value))
        {
            value = 1f;
        }
    }

    internal void OnClose() { }

    private Dictionary<int, float> _totalModifiers = new Dictionary<int, float>();

    private Dictionary<int, PlayerModifierData.Entry> _entries = new Dictionary<int, PlayerModifierData.Entry>();

    private Dictionary<int, List<OnModifierChanged>> _listeners = new Dictionary<int, List<OnModifierChanged>>();

    internal struct Entry
    {
        public Entry(int modifierId, float value)
        {
            this.modifierId = modifierId;
            this.value = value;
        }

        public int modifierId;
        public float value;
    }
}
