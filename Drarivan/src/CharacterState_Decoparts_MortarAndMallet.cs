/*
 * Runs one character's side of a paired action on a mortar-and-mallet decoration, in either the
 * Mallet or the Mortar role. DecopartsRoutine registers with the decoration, walks to the action
 * point, waits for a partner in _Wait, and runs the strike loop in _MainAction. It then releases
 * its slot and walks back to the entry point. Both instances find each other through GetPartner
 * and coordinate only through each other's playAnime, quit and abort fields.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_MortarAndMallet : CharacterState_DecopartsBase
{
	MortarAndMallet mam;
	MortarAndMallet.RoutineParam param;
	/// <summary>
	/// These flags are written or read by the partner instance. playAnime lets this side take its
	/// next step, quit tells the Mortar side the Mallet side has finished, and abort marks an
	/// interrupted loop.
	/// </summary>
	bool abort;
	bool quit;
	bool playAnime;

	public CharacterState_Decoparts_MortarAndMallet(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_MortarAndMallet) { }

	public override void OnFinished()
	{
		base.OnFinished();

		if (mam != null && param != null)
		{
			if (param.type == MortarAndMallet.ActionType.Mallet)
			{
				mam.SetMalletActive(true);
			}
			mam.Release(this, param);
			mam.Finish(param);
		}
	}

	CharacterState_Decoparts_MortarAndMallet _GetPartner()
	{
		return mam.GetPartner(param);
	}

	IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		float actionTimer = 0.0f;
		// actionTimer starts at 0, so a wait action runs on the very first frame. The loop ends on
		// a partner, an abort request or maxWaitTime elapsing.
		float limit = mam.maxWaitTime;
		while (_GetPartner() == null && !RequestingAbort() && 0.0f < limit)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			if (actionTimer < 0.0f)
			{
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else
				{
					// While a character is already heading here, half the overshoot comes off the
					// limit. For example, an actionTimer of -0.02 takes 0.01 off the limit.
					limit += actionTimer * 0.5f;
				}

				var beforeDirection = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);

				actionTimer = mam.waitActionInterval;
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		if (_GetPartner() == null)
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
		}
	}

	void _RevisionZ()
	{
		var position = GetPosition();
		// Caps z just short of the decoration's edge: with a part z of 5 and an EdgeLength of 1, a
		// z of 4.5 becomes 3.9, while 3.5 is left alone.
		var revision = decoparts.transform.localPosition.z - objManager.EdgeLength();
		if (position.z > revision)
		{
			position.z = revision - 0.1f;
			SetPosition(position);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (MortarAndMallet.RoutineParam)_param;
		mam = (MortarAndMallet)decoparts;

		playing = true;
		mam.Assign(this, param);

		_RevisionZ();

		if (_GetPartner() == null)
		{
			mam.PlayAnimeMochiReset();
		}
		KeepGotoNoNormalize(param.actionPoint);

		yield return null;
		RunAsyncAndBlockedResume(_Wait());

		yield return null;

		if (!RequestingAbort() && _GetPartner() != null)
		{
			RunAsyncAndBlockedResume(_MainAction(param.type));
			yield return null;
		}

		mam.Release(this, param);
		playing = false;
		_RevisionZ();

		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}

	void _KickPartnerAnime()
	{
		var other = _GetPartner();
		if (other == null) return;
		other.playAnime = true;
	}

	IEnumerator _MainAction(MortarAndMallet.ActionType type)
	{
		CharacterState_Decoparts_MortarAndMallet partner = null;

		if (type == MortarAndMallet.ActionType.Mallet)
		{
			mam.SetMalletActive(false);

			animeManager.PlayLoop(CharaAnime.Wait, false);
			while (!playAnime && _GetPartner() != null && !RequestingAbort())
			{
				yield return null;
			}
		}

		if (type == MortarAndMallet.ActionType.Mortar)
		{
			_KickPartnerAnime();
		}
		// Each Kine on the Mallet side carries this callback, which sets the Mortar partner's
		// playAnime. The Mortar side instead kicks its partner once before the loop so the Mallet
		// side can start.
		var callback = new CharacterAnimeManager.CALLBACK_INFO(0, _KickPartnerAnime);
		var callbacks = new[] {
				callback
			};

		SetLookDirection(mam.GetCenter());
		// The integer Random.Range excludes the maximum. A count of 5 gives six strikes (5 down to
		// 0), with mochi stages at 4, 2 and 0, and a start below 4 skips the earlier stages.
		var actionCount = Random.Range(mam.minActionCount, mam.maxActionCount);

		while ((partner = _GetPartner()) != null && !partner.quit)
		{
			if (RequestingAbort())
			{
				abort = true;
				break;
			}

			if (type == MortarAndMallet.ActionType.Mallet)
			{
				PlayAnimeAsync(CharaAnime.Kine, callbacks, false);
				yield return null;

				switch (actionCount)
				{
					case 4: mam.PlayAnimeMochi0(); break;
					case 2: mam.PlayAnimeMochi1(); break;
					case 0: mam.PlayAnimeMochi2(); break;
				}

				if (--actionCount < 0)
				{
					quit = true;
					break;
				}
			}
			else
			{
				animeManager.PlayLoop(CharaAnime.Wait, false);
				while (!playAnime && !RequestingAbort() && _GetPartner() != null)
				{
					yield return null;
				}
				playAnime = false;

				if (!RequestingAbort() && _GetPartner() != null)
				{
					PlayAnimeAsync(CharaAnime.Kone, false);
					yield return null;
				}
			}
		}

		if (type == MortarAndMallet.ActionType.Mallet)
		{
			mam.SetMalletActive(true);
		}

		// partner holds its last loop value, so a vanished or aborted partner leads to the angry
		// or heartbroken animation. Otherwise 60 out of 100 draws give GladMute.
		if (RequestingAbort() || partner == null || partner.abort)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
		}
		else if (Random.Range(0, 100) < 60)
		{
			PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.FarmCare, false);
			yield return null;
		}
	}
}
