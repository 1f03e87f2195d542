/*
 * Moves a cook character from where it stands to an assigned work position, loops a work animation
 * there, and sends it back out once a shared building reports it has extended. The constructor
 * registers _IsQuit with _GoBack as an interrupt pair. Routine fills m_Param and, once the
 * character has arrived and turned, sets m_HasReachedWorkPosition, which _IsQuit needs before it
 * can return true. _GoBack plays a short animation, runs along backCheckPoints and destroys the
 * character. When isNormalize is set, the start position and each path point go through
 * NormalizePosition first.
 */
using UnityEngine;
using System.Collections;

//調理師作業
public class CharacterState_Cooknyan_Work : CharacterStateBase
{
	/// <summary>
	/// Stays false until the character has reached its spot and turned, so _IsQuit cannot end the
	/// state while it is still on the way.
	/// </summary>
	bool m_HasReachedWorkPosition = false;

	//作業パラメータ
	public class l {
		public ExtendBuildingObject extendBuildingObject;			//釜待ち合わせオブジェクト
		/// <summary>
		/// Used as the index into workPoints that picks this character's work position.
		/// </summary>
		public int extendCharacterId;								//釜待ち合わせ位置
		public Vector3[] toCheckPoints;								//向かうポイント
		public Vector3[] workPoints;								//作業位置
		public Vector3[] backCheckPoints;							//帰るポイント
		public Character.DIRECTION lookDirection;					//作業時に見る方向
		public CharaAnime charaAnime;								//再生アニメ

		public bool isNormalize = true;									//Normalizeの呼び出し有無
	}
	l m_Param = null;

	public CharacterState_Cooknyan_Work(Character chara, CharacterAnimeManager anime,
		object param, bool resume)
		: base(chara, anime, CharacterState.Cooknyan_Work, CharacterStateType.Free)
	{
		RegisterInterrupt(_IsQuit, _GoBack);
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		m_Param = (l)param_;

		SetPosition(m_Param.isNormalize				//Normalizeの呼び出し有無
			? NormalizePosition(GetPosition())
			: GetPosition()
		);

		//コンテナを作ってArrayに変換
		var _tmp_container = new System.Collections.Generic.List<Vector3> ();
		_tmp_container.AddRange (m_Param.toCheckPoints);
		// Only one work point is appended: the path is each toCheckPoint in order, followed by
		// workPoints[extendCharacterId], so two check points give a three-entry path.
		_tmp_container.Add (m_Param.workPoints [m_Param.extendCharacterId]);
		var path = _tmp_container.ToArray ();

		for (int i=0; i <path.Length ;++i) {
			if (m_Param.isNormalize) {	//Normalizeの呼び出し有無
				path [i] = NormalizePosition (path [i]);
			}
		}

		//ざっくり移動（今から働くポジション）
		if (!resumed) {
			GotoRunningLiner(path
				, false	//爆弾ダメージを受けない
				, false //並行移動しない
			);
			yield return null;
		}
		else {	//中断から再開した場合
			// On resume the walk is skipped and the character is placed directly on the last path
			// entry, which is the work point.
			SetPosition (path [path.Length - 1]);	//ポジションだけ移動！

			//ランダムに待って他の人とタイミングをずらす
			WaitAsync (Random.value, true);
			yield return null;
		}

		//見る方向をざっくり決める
		switch(m_Param.lookDirection)
		{
		// Back and BackRight both face away from the viewer, and Back pairs that with left. Any
		// other direction leaves the facing unchanged.
		case Character.DIRECTION.Back:
			character.SetBack ();
			character.SetLeft ();
		break;

		case Character.DIRECTION.BackRight:
			character.SetBack ();
			character.SetRight ();
		break;

		case Character.DIRECTION.Left:
			character.SetFront ();
			character.SetLeft ();
		break;

		case Character.DIRECTION.Right:
			character.SetFront ();
			character.SetRight ();
		break;
		}

		m_HasReachedWorkPosition = true;	//仕事場に到着したフラグ

		//作業ループ
		while (true) {
			//作業アニメ
			PlayAnimeAsync (m_Param.charaAnime, Random.Range (5,15), false);
			yield return null;

			//FarmCareアニメ
			PlayAnimeAsync (CharaAnime.FarmCare, false);
			yield return null;
		}
	}


	//終了判定関数
	bool _IsQuit(){
		// Before Routine has run, or with no building set, the state never quits.
		if (m_Param == null || m_Param.extendBuildingObject == null)
			return false;
		return m_HasReachedWorkPosition &&	//仕事場に到着した上で
		m_Param.extendBuildingObject.HasExtended ();	// Extendの待ち合わせの終わりとする
	}

	//後始末用の終了ルート
	IEnumerator _GoBack() {

		PlayAnimeAsync (CharaAnime.GladMute, 3, false);
		yield return null;

		var path = m_Param.backCheckPoints;
		for (int i=0; i < path.Length; ++i) {
			if(m_Param.isNormalize){	//Normalizeの呼び出し有無
				path [i] = NormalizePosition (path [i]);
			}
		}

		GotoRunningLiner(path
			, false	//爆弾ダメージを受けない
			, false //並行移動しない
		);
		yield return null;

		character.Destroy ();
	}
}
