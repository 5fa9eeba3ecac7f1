using Mothership;
using Services.Local;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// At Start, finds the child UILabel and the machine board for this transform, then runs the
/// injected presenter's coroutine to write the robot name into that label.
/// </summary>
public sealed class RobotNameWriter : MonoBehaviour
{
    [Inject(true)]
    internal IRobotNameWriterPresenter presenter
    {
        private get; set;
    }
    
    void Start()
    {
        UILabel label = GetComponentInChildren<UILabel>();
        GameObject board = GameUtility.GetMachineBoard(transform);
        // The coroutine runs on this component, so Unity stops it if the component's GameObject is
        // disabled or destroyed.
        StartCoroutine(presenter.GetRobotNameFromBoard(board, label));
    }
}
