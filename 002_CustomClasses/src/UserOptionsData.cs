/// <summary>
/// Declares no fields or methods, so instances carry no data.
/// </summary>
internal sealed class UserOptionsData
{
    
}
