/*
 * Runs a zoo area decoration that lends routines to characters and plays idle animations on
 * timers. IsUsable picks a random RoutineParam and returns null when its bit in m_UseMask is taken
 * or the character is more than 2 units away. Otherwise it claims the bit and returns a clone with
 * its points converted by TransformPoint; Finish clears the bits it is given. Each AnimationParam
 * counts down a random delay and plays its object or sprite animation when the delay runs out.
 * Clear rearms them all on Awake, moves, turns and every frame while the part is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  動物園エリア用のスクリプト
/// </summary>
public class ZooArea : DecopartsManager
{
	// データハゲ防止のために配列に追加する場合は Param 省略.
	public enum ActionType
	{
		GUEST_LEFT_01,
		GUEST_RIGHT_01,
		GUEST_SONG_LEFT_01,
		GUEST_SONG_RIGHT_01,
	}

	/// <summary>
	/// ルーチンのパラメーター.
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public ZooArea.ActionType actionType;			//アクションの種類
		public Vector3 entryPoint;						//エントリーする地点
		public List<Vector3> actionRoute;				//アクションの経路
		public float minActionTime;						//アニメーションが始まる地点
		public float maxActionTime;						//アニメーションが終わって次の遷移に移動する
		public Vector3 exitPoint;						//出る経路

		public int index;
		/// <summary>
		/// Set by IsUsable to 1 &lt;&lt; index; Finish expects this mask, not the index.
		/// </summary>
		public int useMask;								//ビットフラグ

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			RoutineParam clone = (RoutineParam)this.MemberwiseClone();
			clone.entryPoint = PosClone(this.entryPoint);
			// A new list is made because IsUsable converts the clone's route points in place;
			// Vector3 is a struct, so the point fields are copied by value anyway.
			clone.actionRoute = new List<Vector3>(this.actionRoute);
            clone.exitPoint = PosClone(this.exitPoint);
			return clone;
		}
	}
	/// <summary>
	/// 通常アニメーションを再現する構造体.
	/// _SpriteAnime を通して、Editorでゲーム確認可能.
	/// </summary>
	[System.Serializable]
	public class AnimationParam : System.ICloneable
	{
		public Animation objAnimation = null;			//オブジェクトアニメーション.
		public exSpriteAnimation spriteAnimation = null;	//スプライトアニメーション.
		public float minActionTime = 1.0f;				//アクションが始まる時間（最低）.
		public float maxActionTime = 5.0f;				//アクションが始まる時間（最高）.
		/// <summary>
		/// Seconds left until the next Play; set by Clear and after each Play.
		/// </summary>
		private float nowTime = 0.0f;			//アクションを起こす時間.

		/// <summary>
		/// shallowCopy.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			AnimationParam newObj = (AnimationParam)this.MemberwiseClone();
			newObj.objAnimation = this.objAnimation;
			newObj.spriteAnimation = this.spriteAnimation;
            newObj.minActionTime = this.minActionTime;
            newObj.maxActionTime = this.maxActionTime;

			return newObj;
		}

		public void Clear()
		{
            // Rearms with a fresh random delay, e.g. 1 to 5 s by default, and stops any running
            // animation.
            nowTime = Random.Range(minActionTime, maxActionTime);
			if (objAnimation != null)
			{
				objAnimation.Stop();
			}
			if (spriteAnimation != null)
			{
				spriteAnimation.SetFrame(spriteAnimation.defaultAnimation.name, 0);
                spriteAnimation.Stop();
			}
		}
		/// <summary>
		/// 再生.
		/// </summary>
		public void Play()
		{
			if (objAnimation != null)
			{
				// A clip already playing is left running rather than restarted.
				if (objAnimation.isPlaying == false)
				{
					objAnimation.Play();
				}

			}
			if (spriteAnimation != null)
			{
                if (spriteAnimation.IsPlaying(spriteAnimation.defaultAnimation.name)==false)
				{
                    spriteAnimation.PlayDefault();
                }
			}
		}
		/// <summary>
		/// Inspector上で動作確認できるようにするため.
		/// </summary>
		public void Update()
		{
			// Counts down by frame time; when it reaches 0 it plays and draws a new delay, so
			// plays repeat every minActionTime to maxActionTime seconds.
			nowTime -= Time.deltaTime;
			if (nowTime <= 0.0f)
			{
				Play();
                nowTime = Random.Range(minActionTime, maxActionTime);
			}
		}
	}

	[SerializeField] private List<Vector3> m_EntryPoints = null;		//キャラが入ってくるポジション
	[SerializeField] private AnimationParam[] m_Anime = null;		//個々に入れて動かしたいオブジェクトを入れる.
	[SerializeField] private AnimationParam[] m_SpriteAnime = null;  //スプライトアニメ.


	/// <summary>
	/// ルーチンのリスト.
	/// </summary>
	[SerializeField] private List<RoutineParam> paramList = null; 

	/// <summary>
	/// Entry i owns bit i; with 3 entries and all busy the mask is 7.
	/// </summary>
	private int m_UseMask;				//エントリーポイントの分だけビットフラグがあり、動作中のキャラはビットが立つ

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(this.m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// For 3 entry points UseFlag is 7, so the area is full only when bits 0, 1 and 2 are all
		// set.
		int UseFlag = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & UseFlag) == UseFlag;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Entry 1 tests mask 2.
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		// Clears every bit set in useMask, the value IsUsable stored in the clone.
		m_UseMask &= ~useMask;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		//親に従い初期化.
		base.Awake();

		//使われているエントリーの判定を初期化する.
		m_UseMask = 0;
		//個々に格納してある物の初期化.
		Clear();
	}

	/// <summary>
	/// 位置を変更した後に動作.
	/// </summary>
	protected override void OnChangePosition()
	{
		// Restarting every timer after a move or turn keeps animations from firing mid-placement.
		Clear();
	}

	/// <summary>
	/// 向きを変更した後に動作.
	/// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// Clear all animation
	/// </summary>
	private void Clear()
	{
		this.AnimeClear(m_Anime);
		this.AnimeClear(m_SpriteAnime);
	}

	/// <summary>
	/// 使用可能ならルーチンのパラメーターを返す.
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		// A full area rejects at once; otherwise a single random param is tried, so a taken pick
		// returns null even when other entries are free.
		if (IsAllBusy())
		{
			return null;
		}

		RoutineParam param = ArrayUtility_.RandomElement(paramList);
		// The chosen param's own index picks the bit; the template is the chosen param itself.
		int index = param.index;
		int flag = (1 << index);
		if ((flag & m_UseMask) != 0)
		{
			return null;
		}

		RoutineParam clone = (RoutineParam)param.Clone();
		//キャラが離れすぎていれば使用しない
		if(Vector2.Distance(chara.transform.localPosition, this.transform.localPosition) > 2f)
		{
			// The conversion to Vector2 ignores z, so only x and y distance counts. The bit is not
			// yet claimed here, so the entry stays free.
			return null;
		}

		// Claimed only after both checks pass, and held until Finish clears it.
		m_UseMask |= flag;
		// Points are converted on the clone, so paramList keeps its original positions.
		clone.entryPoint = TransformPoint(clone.entryPoint);
		clone.exitPoint = TransformPoint(clone.exitPoint);
		_NormalizePositions(clone.actionRoute);

		// Stored so the character can hand this exact bit back to Finish.
		clone.useMask = flag;
		return CreateParam(CharacterState.Decoparts_ZooArea, clone);
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i = 0; i < poses.Count; i++)
		{
			// Writes the converted point back by index, because the list holds Vector3 copies.
			poses[i] = TransformPoint(poses[i]);
		}
	}

	/// <summary>
	/// 他の自作デコパーツを参考に一度実装.
	/// </summary>
	/// <returns></returns>
	public override bool IsAnimationEnable()
	{
		// Animations count as enabled only while no entry is claimed.
		return IsBusy() == false;
	}

	/// <summary>
	/// タップアニメの再生.
	/// </summary>
	public void PlayTapAnimation()
	{
		Animation animation = this.gameObject.GetComponent<Animation>();
		if (animation.GetClip("DecopartsTap") != null)
		{
			animation.Play("DecopartsTap");
		}
		if (animation.GetClip("DecopartsTap2") != null)
		{
			animation.Play("DecopartsTap2");
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		//親に従い更新.
		base.Update();

		//家具が固定されていないなら初期化.
		if (objManager != null &&
			objManager.IsFixed() == false)
		{
			// Clear runs every frame while the part is not fixed, so the timers start fresh once
			// it is fixed again.
			Clear();
			return;
		}

		this.AnimeUpdate(this.m_Anime);
		this.AnimeUpdate(this.m_SpriteAnime);
	}

	/// <summary>
	/// AnimeUpdateを参照に作った物.
	/// </summary>
	/// <param name="array"></param>
	private void AnimeUpdate(AnimationParam[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			// Both animation arrays must be non-null; a null array throws here and in AnimeClear.
			array[i].Update();
		}
	}

	/// <summary>
	/// 全部ストップを行う.
	/// </summary>
	/// <param name="array"></param>
	private void AnimeClear(AnimationParam[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i].Clear();
		}
	}
}
