using System;
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// The special items (non-cube tech tree nodes, such as larger motherships) the service lists,
/// with their names, sprites and mothership sizes from the special items' string table.
/// </summary>
internal sealed class SpecialItems : IInitialize
{
	readonly List<uint> _keys = new List<uint>();
	Action _onReady = delegate { };
	bool _isReady;

	[Inject(true)]
	internal IServiceRequestFactory serviceRequestFactory { private get; set; }

	public List<uint> specialItemKeys
	{
		get { return _keys; }
	}

	public void OnDependenciesInjected()
	{
		ILoadSpecialItemListRequest request = serviceRequestFactory.Create<ILoadSpecialItemListRequest>();
		request.SetAnswer(new ServiceAnswer<Dictionary<uint, SpecialItemListData>>(OnListLoaded, ErrorWindow.ShowStandardErrorWindow));
		request.Execute();
	}

	public void RunWhenSpecialItemListReady(Action onReady)
	{
		if (_isReady)
			onReady();
		else
			_onReady += onReady;
	}

	public bool IsItemValid(uint itemId)
	{
		return _keys.Contains(itemId);
	}

	public void GetGraphicData(uint itemId, out string name, out string spriteName)
	{
		name = SpecialItemsStringTable.Instance.GetString(SpecialItemsStrings.Key(itemId, "NAME")) ?? string.Empty;
		spriteName = SpecialItemsStringTable.Instance.GetString(SpecialItemsStrings.Key(itemId, "SPRITE")) ?? string.Empty;
	}

	/// <summary>
	/// 0 for an item that is not a mothership.
	/// </summary>
	public uint GetMoterhshipSize(uint itemId)
	{
		uint size;
		string text = SpecialItemsStringTable.Instance.GetString(SpecialItemsStrings.Key(itemId, "MOTHERSHIP_SIZE"));
		return uint.TryParse(text, out size) ? size : 0u;
	}

	void OnListLoaded(Dictionary<uint, SpecialItemListData> items)
	{
		_keys.Clear();
		_keys.AddRange(items.Keys);
		_isReady = true;
		_onReady();
		_onReady = delegate { };
	}
}
