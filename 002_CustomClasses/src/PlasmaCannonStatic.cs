/*
 * Shared read-only string keys for the cannon's two charging sounds, set once at type
 * initialization.
 */
using UnityEngine;

internal static class PlasmaCannonStatic
{
	public static readonly string ChargeLoopSound = "KUB_DEMO_fabric_PlasmaCannon_lvl_all_charge";

	public static readonly string ChargeFinishedSound = "KUB_DEMO_fabric_PlasmaCannon_lvl_all_reloaded";
}
