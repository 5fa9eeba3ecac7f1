/*
 * Returns an IEnumerator that reads a robot name from a board GameObject into a UILabel.
 */
using System.Collections;
using UnityEngine;

internal interface IRobotNameWriterPresenter
{
    IEnumerator GetRobotNameFromBoard(GameObject board, UILabel label);
}
