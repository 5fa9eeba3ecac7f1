/// <summary>
/// Named graphics quality levels (QualitySettingsUtility.qualityLevel runs from 0 to 5).
/// </summary>
public static class QualityLevel
{
	public const int Low = 1;
	public const int Medium = 2;
	public const int High = 3;
}
