/*
 * Holds twelve unsigned counters. The setters are private and only the constructors assign them,
 * so an instance never changes after it is built. One constructor takes every value in turn, and
 * the other copies an existing instance.
 */
using UnityEngine;

internal class OverclockerAdvancementData
{
	public uint destroyedCpu {get; private set;}
	public uint destroyedCpuInProtection {get; private set;}
	public uint destroyedCpuIndefence {get; private set;}
	public uint kill {get; private set;}
	public uint assist {get; private set;}
	public uint healCPU {get; private set;}
	public uint healAssist {get; private set;}
	public uint protoniumDestroyedCPU {get; private set;}
	public uint scout {get; private set;}
	public uint spot {get; private set;}
	public uint cpuDiffBalance {get; private set;}
	public uint overclockDiffBalance {get; private set;}

	/// <summary>
	/// Parameters map one to one onto the properties in declaration order. Because all of them are
	/// uint, passing two in swapped order still compiles, so callers must keep this order exactly.
	/// </summary>
	public OverclockerAdvancementData(
		uint _destroyedCpu,
		uint _destroyedCpuInProtection,
		uint _destroyedCpuIndefence,
		uint _kill,
		uint _assist,
		uint _healCPU,
		uint _healAssist,
		uint _protoniumDestroyedCPU,
		uint _scout,
		uint _spot,
		uint _cpuDiffBalance,
		uint _overclockDiffBalance)
	{
		this.destroyedCpu = _destroyedCpu;
		this.destroyedCpuInProtection         = _destroyedCpuInProtection;
		this.destroyedCpuIndefence            = _destroyedCpuIndefence;
		this.kill                             = _kill;
		this.assist                           = _assist;
		this.healCPU                          = _healCPU;
		this.healAssist                       = _healAssist;
		this.protoniumDestroyedCPU            = _protoniumDestroyedCPU;
		this.scout                            = _scout;
		this.spot                             = _spot;
		this.cpuDiffBalance                   = _cpuDiffBalance;
		this.overclockDiffBalance             = _overclockDiffBalance;
	}

	/// <summary>
	/// Copy constructor: copies all twelve values one field at a time, so the new instance is
	/// independent of the original. A null original throws NullReferenceException on the first
	/// read. Any property added to the class must also be copied here.
	/// </summary>
	public OverclockerAdvancementData(OverclockerAdvancementData original)
	{
		this.destroyedCpu = original.destroyedCpu;
		this.destroyedCpuInProtection         = original.destroyedCpuInProtection;
		this.destroyedCpuIndefence            = original.destroyedCpuIndefence;
		this.kill                             = original.kill;
		this.assist                           = original.assist;
		this.healCPU                          = original.healCPU;
		this.healAssist                       = original.healAssist;
		this.protoniumDestroyedCPU            = original.protoniumDestroyedCPU;
		this.scout                            = original.scout;
		this.spot                             = original.spot;
		this.cpuDiffBalance                   = original.cpuDiffBalance;
		this.overclockDiffBalance             = original.overclockDiffBalance;
	}
}
