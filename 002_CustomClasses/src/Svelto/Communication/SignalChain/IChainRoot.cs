namespace Svelto.Communication.SignalChain
{
  /// <summary>
  /// Marks the object that heads a chain; BubbleSignal&lt;IChainRoot&gt; climbs up to it.
  /// </summary>
  public interface IChainRoot
  {
  }
}
