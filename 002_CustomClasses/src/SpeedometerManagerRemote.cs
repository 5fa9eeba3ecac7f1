/*
 * Remote speedometer settings: one sample averaged and an update interval of 2.
 */
using UnityEngine;

internal class SpeedometerManagerRemote : SpeedometerManagerBase {
	protected override int numToAverage {
		get {
			return 1;
		}
	}

	protected override float updateInterval {
		get {
			return 2f;
		}
	}
}
