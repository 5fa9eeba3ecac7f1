/// <summary>
/// Receives a camera distance through a write-only float property.
/// </summary>
internal interface IGetDistanceFromCamera
{
    float distanceFromCamera { set; }
}
