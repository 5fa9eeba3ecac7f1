/*
 * Serves as the base for popups that show cube details under the cursor. FillInCubeHintInfo reads
 * a cube's data and the injected rating, inventory and description services, then writes two
 * parallel text columns: one for stat titles and one for values. AddStat and AddSeparator each
 * append exactly one line to both builders, which keeps the rows aligned. PositionPopup places the
 * arrow and panel relative to the mouse, choosing a quadrant. Start must run first so that the
 * description's original font size can be restored.
 */
using UnityEngine;
using System.Text;
using System.Globalization;
using CustomClasses.Mothership.CubeDescriptions;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.UI;
using Svelto.IoC;
using Simulation;

public abstract class HintPopup : MonoBehaviour
{
	private readonly ComponentCache _cache = new ComponentCache(ComponentCacheType.GetComponent);

	public UILabel title;
	public UILabel description;
	public UILabel statTitles;
	public UILabel statValues;
	public UISprite cubeSprite;
	public UIPanel panel;
	public UIPanel arrowPanel;
	public UISprite border;
	public Vector2 panelOffsetBelow;
	public Vector2 panelOffsetAbove;

	/// <summary>
	/// This fixed culture makes N0 grouping independent of the machine's current culture.
	/// </summary>
	protected static readonly CultureInfo SpacingFormat = CultureInfo.CreateSpecificCulture("pl-PL");

	[Inject(true)]
	internal CubeDescriptionManager descriptionsManager { private get; set; }
	[Inject(true)]
	internal CubeTagManager cubeTagManager { private get; set; }
	[Inject(true)]
	internal ICubeInventory cubeInventory { private get; set; }
	[Inject(true)]
	internal CubeRatingData ratingData { private get; set; }

	/// <summary>
	/// These static values are shared by every popup. At the default of 1, overclocked shields
	/// equal base shields and effective health equals base health.
	/// </summary>
	public static float ShieldMultMaxOC = 1f;
	public static float DamageResisMultMaxOC = 1f;

	private int _originalDescFontSize;

	protected virtual void Start()
	{
		_originalDescFontSize = description.fontSize;
	}

	/// <summary>
	/// A null input leaves every label holding its previous contents. The order of the AddStat
	/// calls sets the row order, and each separator adds a blank row to both columns.
	/// </summary>
	protected void FillInCubeHintInfo(CubeTypeData data)
	{
		if (data != null)
		{
			var cubeData = data.cubeData;

			title.text = data.name;
			var statsTextTitles = new StringBuilder();
			var statsTextValues = new StringBuilder();

			float healthValue = cubeData.health;
			float massValue = _cache.Get<CubeInstance>(data.prefab).DisplayedMass;
			float cpuValue = cubeData.cpuRating;
			bool isPilotSeat = ratingData.IsPilotSeat(cubeData.cubeType);

			if (!isPilotSeat)
			{
				AddStat("HEALTH", healthValue.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);

				if (cubeData.shields > 0)
				{
					// The result is rounded up. For example, 333 shields with a multiplier of 1.5
					// give 499.5, which becomes 500; the last two rows add base health to the base
					// and to the overclocked shields.
					var maxShieldsOC = Mathf.CeilToInt(cubeData.shields * ShieldMultMaxOC);

					AddStat("SHIELDS", cubeData.shields.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
					AddStat("OVERCLOCKED SHIELDS", maxShieldsOC.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
					AddStat("SHIELDS + HEALTH", (cubeData.health + cubeData.shields).ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
					AddStat("OC SHIELDS + HEALTH", (cubeData.health + maxShieldsOC).ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
				}
			}

			// Pilot seats always show the multiplier, while other cubes show it only when it
			// differs from 1.0.
			if (isPilotSeat || ratingData.GetCubeCPUMultiplier(cubeData.cubeType) != 1.0f)
			{
				AddStat("CPU MULTIPLIER", "x" + ratingData.GetCubeCPUMultiplier(cubeData.cubeType).ToString("F2"), ref statsTextTitles, ref statsTextValues);
			}

			// The unit is singular only when cpuRating is exactly 1, so 1 gives "1 pFLOP" and 0 or
			// 2 give the plural.
			AddStat("CPU LOAD", cpuValue.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues,
				cubeData.cpuRating != 1 ? " pFLOPS" : " pFLOP");
			AddStat("ROBOT RANKING", cubeData.robotRating.ToString("N0"), ref statsTextTitles, ref statsTextValues);
			AddStat("HEAL RATE", cubeData.healRate.ToString("P0"), ref statsTextTitles, ref statsTextValues);
			AddStat("MASS", massValue.ToString("F2"), ref statsTextTitles, ref statsTextValues, "kg");

			if (CubeDamagePropagator.OverlockableDamageResistantCubes.Contains((uint)cubeData.cubeType))
			{
				AddSeparator(ref statsTextTitles, ref statsTextValues);
				AddStat("OC13 DAMAGE TAKEN", DamageResisMultMaxOC.ToString("P0"), ref statsTextTitles, ref statsTextValues);
				// Health is divided by the damage-taken fraction. With 1000 health and a fraction
				// of 0.4, this gives 2500.
				AddStat("OC13 EFFECTIVE HEALTH", Mathf.RoundToInt(healthValue / HintPopup.DamageResisMultMaxOC).ToStringWithSpacing(), ref statsTextTitles, ref statsTextValues);
			}

			if (!isPilotSeat && cubeData.damageCategory != CubeCategory.Chassis)
			{
				AddSeparator(ref statsTextTitles, ref statsTextValues);
				AddStat("RESISTIVITY", cubeData.resistivity.ToString("P0"), ref statsTextTitles, ref statsTextValues);
				AddStat("BARRIER PROTECTION", cubeData.barrierProtection.ToString("P0"), ref statsTextTitles, ref statsTextValues);
			}

			if (Config.Current.Misc.ShowAdditionalOwnedCubeInfoOnCubeHint)
			{
				AddSeparator(ref statsTextTitles, ref statsTextValues);
				var used = cubeInventory.GetCubeUsedCount((CubeTypeID)data.itemCodeValue);
				var left = cubeInventory.GetCubeLeftCount((CubeTypeID)data.itemCodeValue);

				AddStat("USED ON ROBOTS", used.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
				AddStat("LEFT IN INVENTORY", left.ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
				AddStat("TOTAL OWNED", (used + left).ToString("N0", SpacingFormat), ref statsTextTitles, ref statsTextValues);
			}

			var descriptionData = descriptionsManager.GetData((CubeTypeID)data.itemCodeValue);

			if (descriptionData != null && descriptionData.displayStats.Count > 0)
			{
				AddSeparator(ref statsTextTitles, ref statsTextValues);

				foreach (var stat in descriptionData.displayStats)
				{
					// A value of "%SEPARATOR%" produces a blank row in both columns instead of a
					// stat, and the other keys are shown in upper case.
					if (stat.Value == "%SEPARATOR%")
					{
						AddSeparator (ref statsTextTitles, ref statsTextValues);
					}
					else
					{
						AddStat(stat.Key.ToUpperInvariant(), stat.Value, ref statsTextTitles, ref statsTextValues);
					}
				}
			}

			if (descriptionData != null && !string.IsNullOrEmpty(descriptionData.description))
			{
				description.text = descriptionData.description;

				description.text = descriptionData.description;

				// A font size of -1 restores the size cached in Start, so one cube's custom size
				// does not carry over to the next cube.
				if (descriptionData.descriptionFontSize != -1)
				{
					description.fontSize = descriptionData.descriptionFontSize;
				}
				else
				{
					description.fontSize = _originalDescFontSize;
				}
			}
			else
			{
				description.text = "[f5e85f]~ description not found ~[-]";
				description.fontSize = _originalDescFontSize;
			}

			statTitles.text = statsTextTitles.ToString();
			statValues.text = statsTextValues.ToString();

			cubeSprite.atlas = UIAtlasUtility.ResolveCubeAtlas(data);
			cubeSprite.spriteName = data.spriteName;
		}
	}

	/// <summary>
	/// Only the two stat columns are emptied; the title, description and sprite keep their last
	/// values.
	/// </summary>
	protected void ClearCubeHintInfo()
	{
		statTitles.text = string.Empty;
		statValues.text = string.Empty;
	}

	/// <summary>
	/// Each title gets " -" appended, and the suffix is attached with no space, so passing "kg"
	/// turns "1.50" into "1.50kg".
	/// </summary>
	protected void AddStat(string title, string value, ref StringBuilder titles, ref StringBuilder values, string suffix = null)
	{
		titles.AppendLine(title + " -");
		if (suffix == null)
		{
			values.AppendLine(value);
		}
		else
		{
			values.AppendLine(value + suffix);
		}
	}

	protected void AddSeparator(ref StringBuilder titles, ref StringBuilder values)
	{
		titles.AppendLine();
		values.AppendLine();
	}

	/// <summary>
	/// The mouse position is expressed relative to the screen centre. On a 1920×1080 screen, a
	/// mouse at (300, 200) gives (-660, -340). The conditions split on &lt;= and &gt;, so exactly
	/// one branch runs.
	/// </summary>
	protected void PositionPopup()
	{
		var lg = Input.mousePosition.x - Screen.width / 2;
		var tmp = Input.mousePosition.y - Screen.height / 2;
		var localPos = new Vector3(lg, tmp, arrowPanel.transform.localPosition.z);
		arrowPanel.transform.localPosition = localPos;

		//Top Right
		if (Input.mousePosition.x <= Screen.width / 2 && Input.mousePosition.y <= Screen.height / 2)
		{
			// With the cursor in the lower half, the arrow is rotated 180° and the panel is raised
			// by the border height plus the offset. In the right half, the x offset is negated.
			arrowPanel.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			panel.transform.localPosition = localPos + new Vector3(panelOffsetAbove.x, border.height + panelOffsetAbove.y, 0f);
		}

		//Top Left
		if (Input.mousePosition.x > Screen.width / 2 && Input.mousePosition.y <= Screen.height / 2)
		{
			arrowPanel.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
			panel.transform.localPosition = localPos + new Vector3(-panelOffsetAbove.x, border.height + panelOffsetAbove.y, 0f);
		}

		//Bottom Right
		if (Input.mousePosition.x <= Screen.width / 2 && Input.mousePosition.y > Screen.height / 2)
		{
			// With the cursor in the upper half, the arrow is unrotated and the panel drops by the
			// y offset, using the same left/right x sign rule.
			arrowPanel.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			panel.transform.localPosition = localPos + new Vector3(panelOffsetBelow.x, -panelOffsetBelow.y, 0f);
		}

		//Bottom Left
		if (Input.mousePosition.x > Screen.width / 2 && Input.mousePosition.y > Screen.height / 2)
		{
			arrowPanel.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
			panel.transform.localPosition = localPos + new Vector3(-panelOffsetBelow.x, -panelOffsetBelow.y, 0f);
		}
	}
}
