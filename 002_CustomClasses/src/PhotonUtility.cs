/// <summary>
/// Abstract base that only holds a protected Photon client reference for subclasses.
/// </summary>
abstract class PhotonUtility
{
    protected PhotonClient _photonClient;

    protected PhotonUtility()
    {

    }
}
