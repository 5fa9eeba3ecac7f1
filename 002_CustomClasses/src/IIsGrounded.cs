/// <summary>
/// Grounded flag that callers can both read and write.
/// </summary>
public interface IIsGrounded
{
    bool isGrounded { get; set; }
}
