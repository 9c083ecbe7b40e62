using UnityEngine;

/// <summary>
/// Shows a field in the inspector only while the named bool field has the given value (true when
/// no value is given).
/// </summary>
public class ShowInInspectorIfBoolAttribute : PropertyAttribute
{
	public string BoolField;
	public bool Value;

	public ShowInInspectorIfBoolAttribute(string boolField) : this(boolField, true)
	{
	}

	public ShowInInspectorIfBoolAttribute(string boolField, bool value)
	{
		BoolField = boolField;
		Value = value;
	}
}
