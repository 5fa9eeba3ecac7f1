/*
 * Holds the lines the chat widget paints, each with source room, sender, colour, timestamp, role
 * flags and tags that FormatChatLine turns into markup.
 */
using System.Collections.Generic;

internal sealed class ChatLog
{
	public ChatLog()
	{
		this._lines = new List<ChatLog.Line>();
	}

	internal const int MaxLines = 8;

	internal List<ChatLog.Line> _lines;

	internal struct Line
	{
		internal ChatRoomType _source;

		internal string _sender;

		internal ChatColour _colour;

		/// <summary>
		/// PaintChatLog subtracts this from Time.unscaledTime to get the line's age, so it must
		/// come from that clock.
		/// </summary>
		internal float _time;

		internal string _text;

		internal bool _senderIsModerator;

		internal bool _senderIsAdmin;

		internal bool _senderIsDeveloper;

		internal bool _senderIsRanked;

		internal string _rank;

		internal bool _isLocalMsg;

		internal string _prettyTier;

		internal List<string> _tags;

		public bool isEnemy;
	}
}
