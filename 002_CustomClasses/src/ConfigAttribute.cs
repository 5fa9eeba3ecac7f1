using System;

/// <summary>
/// Marks a tunable field with the header and description it is listed under.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ConfigAttribute : Attribute
{
	public string Header { get; set; }
	public string Description { get; set; }
}
