using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A column of player names cloned from the hidden rowTemplate, one rowOffset apart. Selecting a
/// row lists its commands (action key, label) below it as clones of commandTemplate; selecting one
/// closes the list and passes the player name and the action key on.
/// </summary>
public abstract class PlayerPopupList : MonoBehaviour
{
	public UILabel rowTemplate;
	public UILabel commandTemplate;
	public Vector3 rowOffset = new Vector3(0f, -30f, 0f);
	public Vector3 commandOffset = new Vector3(20f, -24f, 0f);

	readonly List<GameObject> _rows = new List<GameObject>();
	readonly List<GameObject> _commands = new List<GameObject>();

	protected int rowCount
	{
		get { return _rows.Count; }
	}

	public void ClearList()
	{
		HideCommands();
		foreach (GameObject row in _rows)
			Destroy(row);
		_rows.Clear();
	}

	protected void AddRow(string playerName, Color colour, Dictionary<string, string> commands, Action<string, string> onCommandClicked)
	{
		Vector3 position = rowTemplate.transform.localPosition + rowOffset * _rows.Count;
		UILabel row = Clone(rowTemplate, position);
		row.text = playerName;
		row.color = colour;
		OnSelected(row.gameObject, () => ShowCommands(position, playerName, commands, onCommandClicked));
		_rows.Add(row.gameObject);
	}

	void ShowCommands(Vector3 rowPosition, string playerName, Dictionary<string, string> commands, Action<string, string> onCommandClicked)
	{
		HideCommands();
		foreach (KeyValuePair<string, string> command in commands)
		{
			string action = command.Key;
			UILabel entry = Clone(commandTemplate, rowPosition + commandOffset * (_commands.Count + 1));
			entry.text = command.Value;
			OnSelected(entry.gameObject, () =>
			{
				HideCommands();
				onCommandClicked(playerName, action);
			});
			_commands.Add(entry.gameObject);
		}
	}

	void HideCommands()
	{
		foreach (GameObject entry in _commands)
			Destroy(entry);
		_commands.Clear();
	}

	UILabel Clone(UILabel template, Vector3 localPosition)
	{
		UILabel clone = Instantiate(template, rowTemplate.transform.parent);
		clone.transform.localScale = template.transform.localScale;
		clone.transform.localPosition = localPosition;
		clone.gameObject.SetActive(true);
		return clone;
	}

	static void OnSelected(GameObject target, Action onSelected)
	{
		UIEventListener listener = target.GetComponent<UIEventListener>();
		if (listener == null)
			listener = target.AddComponent<UIEventListener>();
		listener.onSelect = (go, selected) =>
		{
			if (selected)
				onSelected();
		};
	}
}
