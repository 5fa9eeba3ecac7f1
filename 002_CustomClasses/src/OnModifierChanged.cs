/// <summary>
/// Callback that receives a modifier id and its new float value.
/// </summary>
internal delegate void OnModifierChanged(int modifierId, float value);
