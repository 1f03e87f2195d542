/*
 * Static table mapping each listed event-breed type to the character state used for its work, with
 * one Param wrapping each entry.
 */
using System.Collections.Generic;

public static class EventBreedSettings
{
	public static Dictionary<EventBreedManager.EventType, Param> m_Settings = new Dictionary<EventBreedManager.EventType, Param>()
	{
		{ EventBreedManager.EventType.VALENTINE17, new Param(CharacterState.EventBreedValentine17_Work) },
		{ EventBreedManager.EventType.ALPACA17, new Param(CharacterState.EventBreedAlpaca17_Work) },
		{ EventBreedManager.EventType.RAIN2FROG, new Param(CharacterState.EventBreedRain2Frog_Work) },
		{ EventBreedManager.EventType.SEAOTTER, new Param(CharacterState.EventBreedSeaOtter_Work) },
	};

	public class Param
	{
		/// <summary>
		/// Set once through the constructor.
		/// </summary>
		public CharacterState m_WorkState;

		public Param(CharacterState workState)
		{
			m_WorkState = workState;
		}
	}
}
