// Stand-in written for this project: the maker's framework inspector attributes (RequireReference, ShowIfEnum, HideIfBool).
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class RequireReference : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class ShowIfEnum : Attribute
{
	public ShowIfEnum(string enumName, string value)
	{
	}
}

[AttributeUsage(AttributeTargets.Field)]
public class HideIfBool : Attribute
{
	public HideIfBool(string boolName)
	{
	}
}
