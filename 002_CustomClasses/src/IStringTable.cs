/*
 * Initialised from a two-dimensional body array and a reason array, then looked up by Enum IDs.
 */
using System;

public interface IStringTable
{
    void Init(string[,] bodies);
    void InitReasons(string[] reasons);
    string GetTitle(Enum ID);
    string GetBody(Enum ID);
    string GetReason(Enum ID);
}
