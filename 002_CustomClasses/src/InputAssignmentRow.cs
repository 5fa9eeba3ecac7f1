using UnityEngine;


/// <summary>
/// 각각의 행을 나타낸다. 이름, 키보드, 마우스, 조이패드 순.
/// </summary>
public class InputAssignmentRow : MonoBehaviour
{
	public UILabel actionName;
	public InputAssignmentButton keyboard;
	/// <summary>
	/// Mouse and joypad columns pick an axis from a list box.
	/// </summary>
	public InputAssignmentListBox mouseAxis;
	public InputAssignmentListBox joypadAxis;
}
