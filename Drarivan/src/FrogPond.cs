/*
 * Runs a frog pond decoration where a character goes from an entry point to a watching point,
 * looks toward a shared point and leaves by an exit point. Slots are tracked as bits in used, and
 * with simultaneousUse off one claim makes the whole pond busy. The first claim on an idle pond
 * starts a coroutine that keeps opening and closing the frog objects, with a croak, while any bit
 * stays set. Once all slots are released, Finish closes every frog, and so does the coroutine as
 * it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrogPond : DecopartsManager
{
	public enum ActionType
	{
		Sit,
		Stand,
	};
	
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 watchingPoint;
		public Vector3 exitPoint;
		public Vector3 lookPoint;
		public ActionType actionType;
		public float watchTime;
		/// <summary>
		/// Single bit of the claimed slot, passed back to Finish.
		/// </summary>
		public int useFlag;
	}

	[SerializeField] bool simultaneousUse=false;

	[SerializeField] private Vector3[] entryPoint;
	[SerializeField] private Vector3[] watchingPoint;
	[SerializeField] private Vector3[] exitPoint;
	[SerializeField] private Vector3 lookPoint;
	[SerializeField] float WatchMaxTime=10;
	[SerializeField] float WatchMinTime=30;
	/// <summary>
	/// Relative weights: IsUsable draws from 0 to SitRate + StandRate and picks Sit at or below
	/// SitRate, so 50 and 50 give Sit about half the time.
	/// </summary>
	[SerializeField] float SitRate=50;
	[SerializeField] float StandRate=50;
	[SerializeField] SoundManager.SE frogSound;

	/// <summary>
	/// Each frog needs children named open and close, which FrogChangeOpen toggles.
	/// </summary>
	[SerializeField] GameObject[] Frogs;
	[SerializeField] Renderer FrogRenderer;

	// アクション番号の地点を使用中かどうかを示すビット値
	int used=0;

	private List<bool> entry = new List<bool>();

	/// <summary>
	/// アクションを変更する
	/// </summary>
	/// 
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_FrogPond;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}


	/// <summary>
	/// ビジー状態かどうか判定
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return this.used != 0;
	}


	/// <summary>
	/// 全てのアクション地点で動作中か判定
	/// </summary>
	/// <returns> すべてのアクション地点で動作中なら true </returns>
	public override bool IsAllBusy()
	{
		// Without simultaneous use any set bit means all busy; with it every entry bit must be
		// set, e.g. three entry points need used == 7.
		return (!simultaneousUse && used!=0) || (simultaneousUse && used == ((1 << entryPoint.Length) - 1));
	}


	/// <summary>
	/// 指定したアクション番号の地点で動作中かどうか
	/// </summary>
	/// <param name="entryPointIndex"> アクション番号 </param>
	/// <returns> アクション地点で動作中なら true </returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
		}
		else
		{
			// Any occupant blocks every slot when simultaneous use is off.
			return this.used != 0;
		}
	}

	/// <summary>
	/// アニメーション再生中か判定
	/// </summary>
	/// <returns> アニメーション再生中なら true </returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}


	/// <summary>
	/// アニメーションを終了させる
	/// </summary>
	public void Finish(int useFlag)
	{
		this.used &= ~useFlag;
		if(this.used==0)
		{
			// Frogs close as soon as the last occupant leaves; the coroutine also stops looping
			// because IsBusy turns false.
			AllFrogClose();
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		this.used = 0;
	}

	
	/// <summary>
	/// ノンキャラクターを強制的にこのアニメーションにできるかどうか判定
	/// </summary>
	/// <returns> できないなら null </returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(!simultaneousUse && used!=0)
		{
			return null; // 同時使用できず使用中なら開始しない
		}
		
		// 建物基準のキャラクター位置座標
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for (int i=0; i<entryPoint.Length; i++)
		{
			// This local shadows the field; the loop bound still reads the field array.
			Vector3 entryPoint = GetEntryPoints()[i];
			Vector3 watchPoint = RevisionTurn(this.watchingPoint[i]);
			Vector3 exitPoint = RevisionTurn(this.exitPoint[i]);
			Vector3 lookPoint = RevisionTurn(this.lookPoint);
			int useFlag = 1 << i;
			
			// アクション地点で使用中なら飛ばす
			if ((this.used & (useFlag)) != 0)
			{
				continue;
			}
			
			// 遠すぎる
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// Only a claim that takes the pond from idle to busy starts the frog coroutine.
			if(!IsBusy())
			{
				used |= (useFlag);
				StartCoroutine( _DecopartsAction() );
			}
			else
			{
				used |= (useFlag);
			}
			RoutineParam routineParams = new RoutineParam()
			{
				// オブジェクトを回して使用するので座標地点の補正
				entryPoint = entryPoint,
				watchingPoint = watchPoint,
				exitPoint = exitPoint,
				lookPoint=lookPoint,
				watchTime=UnityEngine.Random.Range(WatchMinTime,WatchMaxTime),
				actionType = UnityEngine.Random.Range(0f, SitRate+StandRate) <= SitRate ? ActionType.Sit : ActionType.Stand,
				useFlag = useFlag,
			};
			
			return base.CreateParam(this.changeState, routineParams);
		}
		
		return null;
	}
	#region sound
	/// <summary>
	/// アニメーションが再生中か
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		if (this == null)
		{
			return true;
		}
		
		Animation animation = GetComponent<Animation>();
		if (animation == null)
		{
			return true;
		}
		return animation.isPlaying;
	}

	IEnumerator _DecopartsAction()
	{
		// A SingMax of 1 means a new singer and open set are chosen after every close.
		int SingingCount=0;
		int SingMax=1;
		bool[] IsOpenFrog = new bool[Frogs.Length];
		// The singer always opens; every other frog opens with probability one half, since integer
		// Range(0, 2) yields 0 or 1.
		int SingFrogIndex = UnityEngine.Random.Range(0, Frogs.Length);
		for(int i=0;i<Frogs.Length;i++)
		{
			if(i==SingFrogIndex)
			{
				IsOpenFrog[i] = true;
			}
			else
			{
				IsOpenFrog[i] = UnityEngine.Random.Range(0, 2) == 1? true : false;
			}
		}
		float FrogCloseTime=0.4f;
		float FrogOpenTime=0.8f;
		float FrogDiffTime = 0;
		bool IsOpenTime=false;
		// Loops once per frame until every slot is released.
		while(IsBusy())
		{
			if(IsOpenTime)
			{
				// The open phase lasts about 0.8 s; then all frogs close and the next closed phase
				// gets a random 0.35 to 0.45 s.
				if(FrogDiffTime>=FrogOpenTime)
				{
					FrogDiffTime=0;
					FrogCloseTime = UnityEngine.Random.Range(0.35f,0.45f);
					IsOpenTime=false;
					for(int i=0;i<Frogs.Length;i++)
					{
						FrogChangeOpen(i,false);
					}
					SingingCount++;
				}
			}
			else
			{
				if(FrogDiffTime>=FrogCloseTime)
				{
					FrogDiffTime=0;
					FrogOpenTime = UnityEngine.Random.Range(0.75f,0.85f);
					IsOpenTime=true;
					for(int i=0;i<Frogs.Length;i++)
					{
						if(IsOpenFrog[i])
						{
							// Only the singer plays the sound, and only while the pond renderer is
							// visible to some camera.
							if(i==SingFrogIndex && FrogRenderer != null && FrogRenderer.isVisible)
							{
								EL_Singleton<SoundManager>.GetInstance().Play(frogSound,-1);
							}
							FrogChangeOpen(i,true);
						}
					}
				}
			}
			FrogDiffTime+=Time.deltaTime;

			if(SingingCount>=SingMax)
			{
				SingingCount = 0;
				SingFrogIndex = UnityEngine.Random.Range(0, Frogs.Length);
				for(int i=0;i<Frogs.Length;i++)
				{
					if(i==SingFrogIndex)
					{
						IsOpenFrog[i] = true;
					}
					else
					{
						IsOpenFrog[i] = UnityEngine.Random.Range(0, 2) == 1? true : false;
					}
				}
			}

			yield return null;
		}
		AllFrogClose();
	}

	void FrogChangeOpen(int index,bool isOpen)
	{
		Frogs[index].transform.FindChild("open").gameObject.SetActive(isOpen);
		Frogs[index].transform.FindChild("close").gameObject.SetActive(!isOpen);
	}

	void AllFrogClose()
	{
		for(int i=0;i<Frogs.Length;i++)
		{
			FrogChangeOpen(i,false);
		}
	}
	#endregion
}
