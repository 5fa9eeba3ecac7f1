using Services.Local;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// Answers the RobotDragData component of the loaded scene, kept in the cache until it is
/// destroyed; fails when the scene has none.
/// </summary>
sealed class LoadRobotDragDataRequest : ILoadRobotDragDataRequest
{
    IServiceAnswer<RobotDragData> _answer;

    public IServiceRequest SetAnswer(IServiceAnswer<RobotDragData> answer)
    {
        _answer = answer;
        return this;
    }

    public void Execute()
    {
        if (CacheDTO.robotDragData == null)
            CacheDTO.robotDragData = Object.FindObjectOfType<RobotDragData>();

        if (CacheDTO.robotDragData == null)
        {
            if (_answer != null && _answer.failed != null)
            {
                var behaviour = new ServiceBehaviour(StringCode.ROBOT_DRAG_ERROR);
                behaviour.exceptionThrown = new System.Exception("No RobotDragData component found in the scene");
                _answer.failed(behaviour);
            }
        }
        else if (_answer != null && _answer.succeed != null)
            _answer.succeed(CacheDTO.robotDragData);
    }
}
