/*
 * Shows friend and platoon invites as a fixed stack of widgets. MothershipEventStreamManager
 * raises events, each handler updates the _mothershipEvents list, and
 * UpdateMothershipStreamDisplay redraws every widget from that list. Older entries are drawn
 * brighter. Widgets are built once in Start, after _panel is found, because they are parented to
 * it.
 */
using Fabric;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
	/// <summary>
	/// One invite entry. Its name is stored trimmed, so lookups must compare against trimmed names.
	/// </summary>
	internal sealed class MothershipEventData
	{
		public string 			playerName;
		public float 			eventTime;
		public MothershipEventType eventType;

		public MothershipEventData(string name, float time, MothershipEventType type)
		{
			playerName 		= TrimName(name); //chat names have a prefix to differentiate them from regular names
			eventTime 		= time;
			eventType 		= type;
		}

		public static string TrimName(string name)
		{
			const string kSimpleNamePrefix = "simple";
			// Only a leading "simple" is removed: "simpleBob" becomes "Bob", and any other name is
			// returned unchanged.
			return name.StartsWith(kSimpleNamePrefix) ? name.Substring(kSimpleNamePrefix.Length) : name;
		}
	}

	public class MothershipEventStreamDisplay : MonoBehaviour
	{
		/// <summary>
		/// The number of widgets built, and so the most invites visible at once. List entries
		/// beyond this stay stored but are not drawn.
		/// </summary>
		const uint 						MAX_BATTLE_STREAM_EVENTS = 6;
		[Inject]
		internal MothershipEventStreamManager mothershipEventStreamManager {private get; set;}
		[Inject]
		internal Svelto.IoC.IGameObjectFactory gameObjectFactory {private get; set;}
		public 	GameObject 					mothersipStreamWidget;
		public float maxAlpha = 1f;
		public float minAlpha = 0.5f;
		public string platoonColour = "[00ff00]"; 
		public string friendColour = "[418bd9]"; 
		public Vector3		startPos;
		public Vector3		offset;
		public Color platoonBackgroundColour = Color.red;

		/// <summary>
		/// Widget slots and invite entries are matched by index. Entry 0 goes in the first slot.
		/// </summary>
		private 	FasterList<EventStreamWidget> _eventStreamElements = new FasterList<EventStreamWidget>();
		private 	FasterList<MothershipEventData> 	_mothershipEvents = new FasterList<MothershipEventData>();
		private							UIPanel	_panel;
		
		void Start()
		{
			var widget = mothersipStreamWidget.GetComponent<EventStreamWidget>();
			_panel = GetComponentInChildren<UIPanel>();

			mothershipEventStreamManager.OnFriendRequestReceived += OnFriendRequestRecieved;
			mothershipEventStreamManager.OnFriendRequestRemoved += OnFriendRequestRemoved;
			mothershipEventStreamManager.OnPlatoonRequestReceived += OnPlatoonRequestRecieved;
			mothershipEventStreamManager.OnPlatoonRequestRemoved += OnPlatoonRequestRemoved;

			InitElements();
		}

		private void InitElements()
		{
			for (int i = 0; i < MAX_BATTLE_STREAM_EVENTS; i++)
			{
				//create the display element and add it to the container
				var go  	        = gameObjectFactory.Build(mothersipStreamWidget);
				go.transform.parent = _panel.transform;
				go.transform.localScale = Vector3.one;
				// Each slot sits one more offset from startPos, so slot 2 is at startPos +
				// 2*offset.
				go.transform.localPosition = startPos + (i * offset);
				go.SetActive(true);
				EventStreamWidget elementWidget = go.GetComponent<EventStreamWidget>();
				elementWidget.SetAlpha(0);
				_eventStreamElements.Add(elementWidget);
			}
		}

		private void OnFriendRequestRecieved(string playerName)
		{
			//ignore repeated invite events
			if (AlreadyPresent(playerName, MothershipEventType.FriendInvite)) return;

			var eventData = new MothershipEventData(playerName, Time.time, MothershipEventType.FriendInvite);
			_mothershipEvents.Add (eventData);
			// The invite sound is posted only for a new, non-duplicate invite.
			Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.ReceiveFriendInvite, 1.1f);
			UpdateMothershipStreamDisplay();
		}

		private void OnFriendRequestRemoved(string playerName)
		{
			Remove(MothershipEventData.TrimName(playerName), MothershipEventType.FriendInvite);
			UpdateMothershipStreamDisplay();
		}

		bool AlreadyPresent(string playerName, MothershipEventType eventType)
		{
			// A linear scan that matches on both name and type, so one player can hold a friend
			// invite and a platoon invite together.
			for (int i = 0; i < _mothershipEvents.Count; i++)
			{
				MothershipEventData data = _mothershipEvents[i];
				if (data.playerName == playerName && data.eventType == eventType)
					return true;
			}
			return false;
		}

		void Remove(string playerName, MothershipEventType eventType)
		{
			// Every matching entry is removed, not just the first.
			for (int i = 0; i < _mothershipEvents.Count; i++)
			{
				MothershipEventData data = _mothershipEvents[i];
				if (data.playerName == playerName && data.eventType == eventType)
					_mothershipEvents.RemoveAt(i--); //make sure we keep the index valid after removal
			}
		}

		private void OnPlatoonRequestRecieved(string playerName)
		{
			string trimmedName = MothershipEventData.TrimName(playerName);
			
			//ignore repeated invite events
			if (AlreadyPresent(trimmedName, MothershipEventType.PlatoonInvite)) return;

			var eventData = new MothershipEventData(playerName, Time.time, MothershipEventType.PlatoonInvite);
			_mothershipEvents.Add (eventData);
			Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.ReceivePlatoonInvite, 1.1f);

			UpdateMothershipStreamDisplay();
		}

		private void OnPlatoonRequestRemoved(string playerName)
		{
			string trimmedName = MothershipEventData.TrimName(playerName);
			Remove(trimmedName, MothershipEventType.PlatoonInvite);
			
			UpdateMothershipStreamDisplay();
		}

		void UpdateMothershipStreamDisplay()
		{
			int messageCount = _mothershipEvents.Count;
			
			int eventIndex = 0;

			// The alpha step splits the max–min range into messageCount+1 parts. With defaults 1
			// and 0.5 and three invites, the step is 0.125 and the slots get 1, 0.875 and 0.75.
			// Empty slots get 0.
			float alpha = (maxAlpha - minAlpha) / (messageCount + 1);

			float currentAlpha = maxAlpha;

			foreach (var eventDisplay in _eventStreamElements)
			{
				if (eventIndex < messageCount)
				{
					//update battle stream display items if we have an event in the list corresponding to the index
					if (eventIndex < _mothershipEvents.Count)
					{
						MothershipEventData eventData = _mothershipEvents[eventIndex];
						string eventMessage = string.Empty;
						
						// Any type other than FriendInvite is shown as a platoon invite with the
						// platoon background colour.
						if (eventData.eventType == MothershipEventType.FriendInvite)
						{
							 eventMessage = FormatFriendInvite(eventData.playerName);

							eventDisplay.ResetBackgroundColor();
						}
						else
						{
							eventMessage = FormatPlatoonInvite(eventData.playerName);

							eventDisplay.SetBackgroundColor(platoonBackgroundColour);
						}
						eventDisplay.SetLabelText(eventMessage);
					}
					// Set visible
					eventDisplay.SetAlpha(currentAlpha);
				}
				else
				{
					//there's no physical event so reset the message content and the alpha to zero (fully transparent)
					eventDisplay.SetLabelText(" ");
					eventDisplay.SetAlpha(0);
				}
				eventIndex++;      
				currentAlpha -= alpha;
			}
		}

		private string FormatPlatoonInvite(string playerName)
		{
			return string.Format("[ffffff]{0} has invited you to a platoon", playerName);
		}

		private string FormatFriendInvite(string playerName)
		{
			// friendColour opens an NGUI colour tag and [-] closes it before the fixed text.
			return friendColour + playerName + "[-] has sent you a friend invite";
		}
	}
}
