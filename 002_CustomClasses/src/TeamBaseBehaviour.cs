using UnityEngine;

/// <summary>
/// Sits on a team base in the map and says which team owns it.
/// </summary>
public class TeamBaseBehaviour : MonoBehaviour
{
    public int teamId;
}
