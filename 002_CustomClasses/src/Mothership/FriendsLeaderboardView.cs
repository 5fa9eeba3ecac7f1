/*
 * Shows a paged friends leaderboard in a fixed set of row GameObjects, placing the local player on
 * row 5 where possible and marking that row with a reparented arrow. Start reads default colours
 * and texts from the scene, builds one LeaderboardLine per row and registers with the presenter;
 * enable and disable keep that registration in step. Update forwards page and tier keys to
 * LeaderboardPresenter. Populate, PageUp/PageDown and the lock and loading setters are the entry
 * points, and each redraw goes through FillFriendsLeaderboard from _firstDrawnLine.
 */
using System;
using Fabric;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
	// Handles GUI for a few things regarding leaderboards
	// 1. Initialises leaderboard lines. Moves the arrow between the leaderboard lines. Changes box colours and displays the locked state.
	// 2. Handles input of next/prev, page up/down and passes those signals on to the LeaderboardPresenter.
	public class FriendsLeaderboardView : MonoBehaviour
	{
		public UILabel leaderboardTier;
		public UILabel pageUpLabel;
		public UILabel pageDownLabel;
		public UISprite pageUpArrow;
		public UISprite pageDownArrow;
		/// <summary>
		/// One GameObject per visible row; the array length is the page size, and index 5 is the
		/// row whose colours are taken as the player highlight.
		/// </summary>
		public GameObject[] playerLines;
		public GameObject arrow;
		public UILabel headerLabel;
		public GameObject lockedStateView;
		public GameObject unlockedStateView;
		public UILabel pageLeftLabel;
		public UILabel pageRightLabel;
		public UILabel pageLeftLabelLocked;
		public UILabel pageRightLabelLocked;
		public Color activeLabelColour = Color.white;
		public Color greyedOutColour = new Color(0.2549019607843137f, 0.250980392156862f, 0.2470588235294118f, 1);
		public string header = "FRIENDS LEADERBOARD";
		public Color onLineColour = new Color(0.227451f, 0.7215686f, 0.454902f);
		public Color offLineColour = new Color(0.8588235f, 0.0f, 0.0f);
		/// <summary>
		/// Parallel to playerLines: entry i holds the widgets found under playerLines[i].
		/// </summary>
		private LeaderboardLine[] _lines;
		/// <summary>
		/// Index into the response's playerScores shown on the top row; paging moves it by a full
		/// page.
		/// </summary>
		private uint _firstDrawnLine;
		private uint _totalFriendsNumber;
		/// <summary>
		/// Row currently highlighted as the player; it starts at 5, and any value outside the row
		/// range means no row is highlighted.
		/// </summary>
		private uint _curPlayerLine = 5;
		private Color _nonPlayerLineColour;
		private Color _nonPlayerTextColour;
		private Color _playerLineColour;
		private Color _playerTextColour;
		private string _loadingLabelText;
		private Color _activeLabelColour;
		private Color _activeArrowColour;
		private string _tierLabelInitialText;
		/// <summary>
		/// Set on the first disable so that OnEnable re-registers only after a disable; the first
		/// registration happens in Start.
		/// </summary>
		private bool _wasDisabled;

		[Inject(Optional = true)]
		internal LeaderboardPresenter leaderboardPresenter { private get; set; }

		private void Start()
		{
		    // Captures editor-set texts and colours before any redraw overwrites them: the tier
		    // prefix, the active page label and arrow colours, and the loading header.
		    _tierLabelInitialText = leaderboardTier.text;
		    _activeLabelColour = pageUpLabel.color;
		    _activeArrowColour = pageUpArrow.color;
		    _loadingLabelText = headerLabel.text;
		    InitializeLines();
		    leaderboardPresenter.RegisterFriendsLeaderboardView(this);
		}

		private void OnEnable()
		{
			// Unity calls OnEnable before Start on first activation, so without this flag the view
			// would register before InitializeLines and again in Start.
			if (_wasDisabled)
			{
				leaderboardPresenter.RegisterFriendsLeaderboardView(this);
			}
		}

		private void OnDisable()
		{
			_wasDisabled = true;
			leaderboardPresenter.UnregisterFriendsLeaderboardView(this);
		}

		private void Update ()
		{
			if (InputRemapper.Instance.GetButtonDown ("PageUp"))
			{
				leaderboardPresenter.PageUpSignal();
			}
			if (InputRemapper.Instance.GetButtonDown ("PageDown"))
			{
				leaderboardPresenter.PageDownSignal();
			}
			if (InputRemapper.Instance.GetButtonDown ("PageRight"))
			{
				// Moving a tier right makes the left label usable again, and vice versa below;
				// greying the far end is done through GreyoutPreviousPageArrow and
				// GreyoutNextPageArrow.
				pageLeftLabel.color = _activeLabelColour;
				leaderboardPresenter.NextTierSignal();
			}
			if (InputRemapper.Instance.GetButtonDown ("PageLeft"))
			{
				pageRightLabel.color = _activeLabelColour;
				leaderboardPresenter.PreviousTierSignal();
			}
		}

		internal void Populate(LeaderboardResponse leaderboardResponse)
		{
			if (IsLocked())
			{
				SetLeaderboardUnlocked();
			}

			_totalFriendsNumber = (uint) leaderboardResponse.playerScores.Length;

			_firstDrawnLine = (uint) Math.Max(0, (int)leaderboardResponse.playerIndexInList - 5);
			headerLabel.text = header;
			FillFriendsLeaderboard(leaderboardResponse);
		}

		public void PageDown()
		{
		    // the current index to the *last* item in the list must be smaller than the total number of items in the leaderboard
			if (_firstDrawnLine + playerLines.GetLength(0) < _totalFriendsNumber)
			{
				// With 10 rows and 25 friends the top index goes 0, 10, 20; then 20 + 10 is not
				// below 25, so paging down stops. The redraw uses the presenter's stored response,
				// not a new request.
				_firstDrawnLine = (uint)Math.Max(0, _firstDrawnLine + playerLines.GetLength(0));
				FillFriendsLeaderboard(leaderboardPresenter.GetLastFriendsLeaderboard());
			    Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
			}
		}

		public void PageUp()
		{
			if (_firstDrawnLine != 0)
			{
				// index to the index of the *first* item in the list so the lowest this can go is 0 or the number of items in the list to get the prev page
				_firstDrawnLine = (uint) Math.Max(0, _firstDrawnLine - playerLines.GetLength(0));
				FillFriendsLeaderboard(leaderboardPresenter.GetLastFriendsLeaderboard());
			    Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIButtonSelect));
			}
		}

		public void GreyoutPreviousPageArrow()
		{
			// Both the locked and the unlocked copies of the tier labels are updated, so either
			// view shows the same state.
			pageLeftLabelLocked.color = greyedOutColour;
			pageRightLabelLocked.color = activeLabelColour;

			pageLeftLabel.color = greyedOutColour;
			pageRightLabel.color = activeLabelColour;
		}

		public void GreyoutNextPageArrow()
		{
			pageLeftLabelLocked.color = activeLabelColour;
			pageRightLabelLocked.color = greyedOutColour;

			pageRightLabel.color = greyedOutColour;
			pageLeftLabel.color = activeLabelColour;
		}

		public void SetLeaderboardAsLoading()
		{
			CleanLeaderboard();
			headerLabel.text = _loadingLabelText;
		}

		public bool IsLocked()
		{
			// Lock state is read from which view GameObject is active; DisplayLocked and
			// DisplayUnlocked always switch the two views together.
			return lockedStateView.activeSelf;
		}

		public void SetLeaderboardUnlocked()
		{
			CleanLeaderboard();
			DisplayUnlocked();
		}

		public void SetLeaderboardLocked()
		{
			CleanLeaderboard();
			DisplayLocked();
		}

		public void UpdateOnLineStatus(string playerName, bool onLine)
		{
			// Steps through visible rows in step with the leaderboard index, as
			// FillFriendsLeaderboard does, so empty rows past the last friend are never matched by
			// name.
			var playerIndex = _firstDrawnLine;
			for (var i = 0; i < _lines.GetLength(0); i++)
			{
				if (playerIndex < _totalFriendsNumber)
				{
					if (_lines[i].nameLabel.text == playerName)
					{
						if (onLine)
						{
						    _lines[i].playerOnLineStatus.color = onLineColour;
						}
						else
						{
						    _lines[i].playerOnLineStatus.color = offLineColour;
						}
					}
				    playerIndex++;
				}
			}
		}

		private void DisplayLocked()
		{
			lockedStateView.SetActive(true);
			unlockedStateView.SetActive(false);
		}

		private void DisplayUnlocked()
		{
			lockedStateView.SetActive(false);
			unlockedStateView.SetActive(true);
		}

		private void FillFriendsLeaderboard(LeaderboardResponse leaderboardResponse)
		{
			var playerIndex = _firstDrawnLine;	
			// The tier label is the editor's initial text followed by the response's tier label.
			leaderboardTier.text = _tierLabelInitialText + leaderboardResponse.tierLabel;
			for (var i = 0; i < _lines.GetLength(0); i++)
			{	
				// check that we dont go over the end of the overall leaderboard list
				if (playerIndex < _totalFriendsNumber)
				{
					// label on each line must be 1-xxx. per item in the leaderboard listed
					_lines[i].rankLabel.text = (playerIndex+1).ToString();

					string playerFriend = leaderboardResponse.playerScores[playerIndex].user;

					_lines[i].nameLabel.text = playerFriend;
					// "###,###,##0" groups thousands with the current culture's separator and
					// prints 0 for a zero score.
					_lines[i].scoreLabel.text = leaderboardResponse.playerScores[playerIndex].score.ToString("###,###,##0");

					// Re-enabled on every filled row because empty rows and the player's row hide
					// it.
					_lines[i].playerOnLineStatus.gameObject.SetActive(true);

					if(leaderboardPresenter.IsFriendOnLine(playerFriend))
					{
				    _lines[i].playerOnLineStatus.color = onLineColour;
					}
					else
					{
				    _lines[i].playerOnLineStatus.color = offLineColour;
					}

					playerIndex++;
				}
				else
				{
					_lines[i].rankLabel.text = string.Empty;
					_lines[i].nameLabel.text = string.Empty;
					_lines[i].scoreLabel.text = string.Empty;
					_lines[i].playerOnLineStatus.gameObject.SetActive(false);
				}
			}

			// The page arrows use the same bounds as PageUp and PageDown, so a greyed arrow means
			// that key does nothing.
			if (_firstDrawnLine != 0)
			{
				pageUpLabel.color = _activeLabelColour;
				pageUpArrow.color = _activeArrowColour;
			}
			else
			{
				pageUpLabel.color = greyedOutColour;
				pageUpArrow.color = greyedOutColour;
			}
			if (_firstDrawnLine + playerLines.GetLength(0) < _totalFriendsNumber)
			{
				pageDownLabel.color = _activeLabelColour;
				pageDownArrow.color = _activeArrowColour;
			}
			else
			{
				pageDownLabel.color = greyedOutColour;
				pageDownArrow.color = greyedOutColour;
			}

			// Unsigned subtraction: a player above this page wraps to a large value, and one below
			// it gives a value at or past the row count, so the highlight and arrow are skipped in
			// both cases.
			var newCurPlayerLine = leaderboardResponse.playerIndexInList - _firstDrawnLine;

			// The old highlight is cleared before _curPlayerLine is replaced; otherwise two rows
			// would stay coloured after paging.
			if (_curPlayerLine < playerLines.GetLength(0))
			{
			    SetLineColour(_curPlayerLine, _nonPlayerLineColour, _nonPlayerTextColour);  // reset colour of previously selected line
			}
			_curPlayerLine = newCurPlayerLine;
			if (_curPlayerLine < playerLines.GetLength(0))
			{
			    SetLineColour(_curPlayerLine, _playerLineColour, _playerTextColour);  // set new selection colour off selected player in the leaderboard box
			}
			MovePlayerArrow(_curPlayerLine);
		}

		private void SetLineColour(uint line, Color lineColour, Color textColour)
		{
			_lines[line].boxGreyStripe.color = lineColour;
			_lines[line].rankLabel.color = textColour;
			_lines[line].nameLabel.color = textColour;
			_lines[line].scoreLabel.color = textColour;
		}

		private void MovePlayerArrow(uint line)
		{
			var arrowPosition = arrow.transform.localPosition;

			if (line < playerLines.GetLength(0))
			{
				// Reparents the arrow to the row but restores its previous local offset, so it
				// sits in the same place within whichever row it moves to.
				arrow.transform.parent = playerLines [line].transform;
				arrow.transform.localPosition = arrowPosition;
				arrow.SetActive(true);
				// The arrow takes the place of the online indicator on the player's row.
				_lines[line].playerOnLineStatus.gameObject.SetActive(false);
			}
			else
			{			
				arrow.SetActive(false);
			}
		}

		private void InitializeLines()
		{
			var numberOfLines = playerLines.GetLength(0);
			var playerLineStored = false;
			var nonPlayerLineStored = false;
			_lines = new LeaderboardLine[numberOfLines];
			for(var line = 0; line < playerLines.GetLength(0); line++)
			{
				// Null entries are skipped, leaving that row's struct fields unset.
				if (playerLines[line] != null)
				{
					for(var child = 0; child < playerLines[line].transform.childCount; child++)
					{
						var go = playerLines[line].transform.GetChild(child).gameObject;
						// Widgets are found by child-name prefix, so a renamed child in the scene
						// is not wired up.
						if (go.name.StartsWith("Label Rank"))
						{
							_lines[line].rankLabel = go.GetComponent<UILabel>();
						}
						else if (go.name.StartsWith("Label name"))
						{
							_lines[line].nameLabel = go.GetComponent<UILabel>();
							// Row 5's name colour becomes the player text colour; every other row
							// overwrites the non-player text colour, so the last such row found
							// wins.
							if (line == 5)
							{
							    _playerTextColour = _lines[line].nameLabel.color;
							}
							else
							{
							    _nonPlayerTextColour = _lines[line].nameLabel.color;
							}
						}
						else if (go.name.StartsWith("Label Ave Score"))
						{
							_lines[line].scoreLabel = go.GetComponent<UILabel>();
						}
						else if (go.name.StartsWith("box grey stripe"))
						{
							_lines[line].boxGreyStripe = go.GetComponent<UIWidget>();
							// Each stripe colour is taken once: from row 5 for the player and from
							// the first other row found for everyone else.
							if (_lines[line].boxGreyStripe != null && line == 5 && !playerLineStored)
							{
							    playerLineStored = true;
							    _playerLineColour = _lines[line].boxGreyStripe.color;
							}
							else if (_lines[line].boxGreyStripe != null && line != 5 && !nonPlayerLineStored)
							{
							    nonPlayerLineStored = true;
							    _nonPlayerLineColour = _lines[line].boxGreyStripe.color;
							}
						}
						else if (go.name.Contains("sprite head"))
						{
							_lines[line].playerOnLineStatus = go.GetComponent<UISprite>();
						}
					}
				}
			}
		}

		private void CleanLeaderboard()
		{
			foreach (var line in _lines)
			{
				line.rankLabel.text = string.Empty;
				line.nameLabel.text = string.Empty;
				line.scoreLabel.text = string.Empty;
			    // Resets every stripe to the non-player colour, which also clears the player
			    // highlight; _curPlayerLine is left unchanged.
			    line.boxGreyStripe.color = _nonPlayerLineColour;
				line.playerOnLineStatus.gameObject.SetActive(false);
			}
			leaderboardTier.text = string.Empty;
			arrow.SetActive(false);
			pageUpLabel.color = greyedOutColour;
			pageDownLabel.color = greyedOutColour;
			pageDownArrow.color = greyedOutColour;
			pageUpArrow.color = greyedOutColour;
		}

		/// <summary>
		/// Widgets of one row; as a struct, it is written in place through _lines[i] in
		/// InitializeLines.
		/// </summary>
		public struct LeaderboardLine
		{
			public UILabel rankLabel;
			public UILabel nameLabel;
			public UILabel scoreLabel;
			public UIWidget boxGreyStripe;
			public UISprite playerOnLineStatus;
		}
	}
}
