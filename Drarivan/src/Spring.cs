/*
 * Gives characters a spring ride. IsUsable picks the first free entry point near the character,
 * sets that point's bit in a mask and builds a RoutineParam from the point's entry, jump, exit and
 * sit data through CreateParam. Finish clears the bits that rider was given, so each accepted
 * rider's useFlag must come back to it. jumpPoints, exitPoints, sitTimes and sitStartTimings are
 * read with the same index as entryPoints, so each needs at least as many elements.
 */
using UnityEngine;

/**
*	スプリング.
*/
public class Spring : DecopartsManager {
	/// <summary>
	/// Per-rider data handed to CreateParam; useFlag holds the one mask bit that Finish must later
	/// clear.
	/// </summary>
	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			jumpPoint;
		public Vector3			exitPoint;
		public Vector3			actionPoint;

		public ActionType		actionType;
		public float			actionTime;
		public float			situpTime;
		public float			actionStartTiming;
		public float			action2StartTiming;

		public int				useFlag;
		public float			minSitTime;
		public float			maxSitTime;
	};

	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	public	Vector3[]				entryPoints;						//!< 入場ポイント
	[SerializeField]
	public	Vector3[]				jumpPoints;						//!< ジャンプポイント
	[SerializeField]
	public	Vector3[]				exitPoints;						//!< 退場ポイント

	[SerializeField]
	public	Vector3[]				sitPoints;						//!< 乗るポイント
	[SerializeField]
	private	float[]					sitTimes;						//!< 乗る時間
	[SerializeField]
	private	float[]					sitStartTimings;					//!< 乗る開始サイン
	[SerializeField]
	public	GameObject				springBody;						//!< スプリング本体
	[SerializeField]
	public	float					angle						= 0;	//!< 本体の角度

	[SerializeField]
	public	float					angularSpeed					= 0;	//!< 本体が傾く速さ
	[SerializeField]
	public	float					minSitTime						= 5.0f;//!< ガタゴト滞在最短時間
	[SerializeField]
	public	float					maxSitTime						= 10.0f;	//!< ガタゴト滞在最長時間
	[SerializeField]
	public	float					timeScale						= 0.5f;
	[SerializeField]
	public	float					exitAngular					= 3.0f;	//!< 退場時の体の傾き
	[SerializeField]
	public	float					exitAngularSpeed				= 5.0f;	//!< 退場時に体が回転する速度


	[SerializeField]
	public	float					maxSwingSpeed					= 30.0f;
	[SerializeField]
	public	float					swingAccele					= 10.0f;	//!< ガタゴトスイング加速度
	[SerializeField]
	public	float					swingCoefficient				= 1.2f;	//!< ガタゴトスイング連鎖減速係数
	[SerializeField]
	public	float					charaCoefficient				= 1.2f;	//!< キャラ搭乗時スイング連鎖減速係数
	[SerializeField]
	public	float					firstSwingSpeed				= 10.0f;	//!< ロデオ開始時スイングスピード
	[SerializeField]
	public	float					maxSwingAngle					= 60.0f;	//!< ガタゴト最大角度
	[SerializeField]
	public	float					swingOffset					= 1.2f;	//!< スイング時の減速が入ってくる誤差

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Spring;

	/// <summary>
	/// Bit mask of occupied entry points: bit i set means entryPoints[i] is taken.
	/// </summary>
	private int used					=  0;											//!< 使用状態.

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy() {
		return used != 0;
	}

	public override bool IsAllBusy() {
		// With simultaneousUse on, the spring is full only when every entry bit is set: three
		// entry points give (1 << 3) - 1 = 7. With it off, a single rider fills it.
		return simultaneousUse ? (used == ((1 << entryPoints.Length) - 1)) : (used != 0);
	}

	/**
	*	再生中判定.
	*/
	public override bool IsPlayingAnimation() {
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Per-point occupancy only applies with simultaneousUse; otherwise any rider makes every
		// point busy.
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		} else {
			return used != 0;
		}
	}

	protected override void Awake() {
		base.Awake();
		used						   = 0;
	}

	public void Finish( int useFlag )
	{
		// Clears only the given bits, so other riders keep their points; passing 0 changes
		// nothing.
		used						  &= ~useFlag;
	}

	/**
	*	使用可能判定
	*
	* @param		chara
	* @return		使用可能なポイントを返却します
	*/
	protected override	DecopartsManager.Param   IsUsable( Character chara )
	{
		if( !simultaneousUse && used != 0 ) {
			return null;
		} else {
			// Character offset from this part in parent space, compared against entry points after
			// RevisionTurn.
			Vector3 world_chara_position				= chara.transform.localPosition - this.transform.localPosition;

			for (int i = 0; i < entryPoints.Length; i++) {
				Vector3				world_entry_point				= RevisionTurn( entryPoints[ i ] );
				Vector3				world_jump_point				= RevisionTurn( jumpPoints[ i ] );
				Vector3				world_exit_point				= RevisionTurn( exitPoints[ i ] );

				int					use_flag						= 1 << i;

				if( (use_flag & used) != 0 ) {
					continue;
				}

				{
					// Full 3D squared distance is tested, and the first free point in array order
					// that is in range is taken.
					if( (world_entry_point - world_chara_position).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR )
					{
						// The bit is claimed before the param is built, so a later call in the
						// same frame skips this point.
						used						   |= use_flag;

						RoutineParam		routine_param				= new RoutineParam();
						bool				check						= true;

						//	sit入場判定
						if(check) {
							bool canSit = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
							if(canSit) {
								check = canSit;
							}
						}

						if(check) {
							// actionTime and situpTime both take the same sitTimes entry, and the
							// sit point gets the same RevisionTurn as the other points.
							routine_param.actionStartTiming	= sitStartTimings[i];
							routine_param.actionTime		= sitTimes[i];
							routine_param.situpTime			= sitTimes[i];
							routine_param.actionPoint		= RevisionTurn( sitPoints[i] );

							routine_param.entryPoint		= world_entry_point;
							routine_param.jumpPoint			= world_jump_point;
							routine_param.exitPoint			= world_exit_point;

							routine_param.actionType		= Spring.ActionType.Sit;
						}

						// The inspector's sit time range is copied into every rider's param,
						// whichever entry point was chosen.
						routine_param.useFlag		 = use_flag;
						routine_param.minSitTime	 = minSitTime;
						routine_param.maxSitTime	= maxSitTime;
						return CreateParam( changeState, routine_param );
					}
				}
			}
		}
		return null;
	}

	public enum ActionType {
		Sit,
	};
}
