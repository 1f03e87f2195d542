/*
 * Serializable wrapper that lets a CharacterState be stored as an inspector field. It has implicit
 * conversions to and from the enum and to int, and equality and hashing based on the enum value
 * alone.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterStateProperty
{
	/// <summary>
	/// Written by the constructor; the members shown here read only enumValue.
	/// </summary>
	[SerializeField]
	private string enumValueString;

	[SerializeField]
	private CharacterState enumValue;

	public CharacterStateProperty(CharacterState value)
	{
		enumValue = value;
		enumValueString = value.ToString();
	}

	public override string ToString()
	{
		return enumValue.ToString();
	}

	public override int GetHashCode()
	{
		return enumValue.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		CharacterStateProperty characterStateProperty = obj as CharacterStateProperty;
		// A bare CharacterState argument is not a CharacterStateProperty, so the result is false.
		return characterStateProperty != null && enumValue == characterStateProperty.enumValue;
	}

	public static implicit operator CharacterState(CharacterStateProperty property)
	{
		// A null property throws here.
		return property.enumValue;
	}

	public static implicit operator CharacterStateProperty(CharacterState value)
	{
		return new CharacterStateProperty(value);
	}

	public static implicit operator int(CharacterStateProperty property)
	{
		return (int)property.enumValue;
	}
}
