namespace Svelto.Communication.SignalChain
{
  /// <summary>
  /// A MonoBehaviour that receives the messages of a signal chain it belongs to.
  /// </summary>
  public interface IChainListener
  {
    void Listen<T>(T message);
  }
}
