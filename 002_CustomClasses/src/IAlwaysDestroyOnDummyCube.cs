/// <summary>
/// Marks a behaviour that is removed from a cube whenever the cube is built as an editor dummy.
/// </summary>
internal interface IAlwaysDestroyOnDummyCube
{
}
