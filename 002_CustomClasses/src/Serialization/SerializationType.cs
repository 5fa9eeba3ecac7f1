/*
 * Choices of compression scheme, and of serialization format (XML or binary).
 */
namespace Serialization
{
  public enum CompressionType
  {
    BZip,
    GZip,
    None
  }

  public enum SerializationType
  {
    XML,
    Binary
  }
}
