/*
 * Empty class marked Obsolete, with no members or behaviour.
 */
using System;
using Simulation;
using CustomClasses.Simulation;
using UnityEngine;

namespace Simulation
{
	[Obsolete]
	sealed class GameStatsHudController
	{}
}
