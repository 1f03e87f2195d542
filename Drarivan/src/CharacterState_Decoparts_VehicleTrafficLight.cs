/*
 * Stands a character at a traffic light and walks it across when the light turns green. It faces
 * back and to one side, loops Wait, polls IsGreen each frame, then walks to endPoint offset from
 * the light's local position. No seat is claimed and there is no ride loop. OnFinished runs the
 * base cleanup first and then calls the light's Finish without a use flag.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_VehicleTrafficLight : CharacterState_DecopartsBase
{
	private VehicleTrafficLight m_deco = null;
	private VehicleTrafficLight.RoutineParam m_param = null;
	private Vector3 m_endPos;

	public CharacterState_Decoparts_VehicleTrafficLight(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_VehicleTrafficLight)
	{
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// Unlike the vehicle states, this clears playing and turns the shadow on after the base
		// routine, instead of calling RestoreShadow.
		playing = false;
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if ( decoparts != null )
		{
			((VehicleTrafficLight)decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<VehicleTrafficLight>();
		m_param = (VehicleTrafficLight.RoutineParam)param_;

		Vector3 basePos = m_deco.transform.transform.localPosition;

		// For example, a light at (3,1,0) with endPoint (2,0,0) gives an end position of (5,1,0).
		m_endPos = basePos + m_param.endPoint;

		character.SetBack();

		// IsTurned is passed straight to SetLeftOrRight; SetBack keeps the character facing
		// backward.
		character.SetLeftOrRight(m_deco.IsTurned());

		PlayLoop(CharaAnime.Wait);

		yield return null;

		while (!m_deco.IsGreen())
		{
			yield return null;
		}

		// Walking starts only once IsGreen returns true, polled once per frame by the loop above.
		GotoWalkLinerNoNormalize(m_endPos, null, 1.5f);
		yield return null;
	}
}
