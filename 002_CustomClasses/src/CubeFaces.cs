using System;

/// <summary>
/// The field order differs from CubeFace's order, so map them by name, not by position.
/// </summary>
[Serializable]
public struct CubeFaces { public bool up, down, left, right, back, front; }
