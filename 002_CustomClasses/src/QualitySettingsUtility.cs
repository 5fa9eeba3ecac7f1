using UnityEngine;

/// <summary>
/// The graphics quality level (0-5), read from the engine when a scene starts.
/// </summary>
public static class QualitySettingsUtility
{
	public static int qualityLevel { get; private set; }

	public static void Initiate()
	{
		qualityLevel = QualitySettings.GetQualityLevel();
	}
}
