
/*
 * Wires peers so that each one notifies every other. A newly introduced peer gets its own
 * PeerWirer and is linked both ways with each peer already known.
 */
namespace Framework.Communication.PeersLinker
{
	public class PeersLinker
	{
		public PeersLinker()
		{
			_peers = new System.Collections.Generic.Dictionary<IPeer, PeerWirer>();
		}

		public void Introduce(IPeer colleague)
		{
			if (_peers.ContainsKey(colleague) == false)
			{
				PeerWirer peerWirer = new PeerWirer(colleague);

				foreach (var pair in _peers)
				{
					PeerWirer destination = pair.Value;
					this.Link(destination, peerWirer);
				}

				_peers.Add(colleague, peerWirer);
			}
			else
				Utility.Console.Log("colleague already added: skipped " + colleague.ToString());
		}
        
		/// <summary>
		/// The two Notifies calls make the link symmetric.
		/// </summary>
		private void Link(PeerWirer peerA, PeerWirer peerB)
		{
			peerA.Notifies(peerB);
			peerB.Notifies(peerA);
		}

		private System.Collections.Generic.Dictionary<IPeer, PeerWirer> _peers;
	}
}
