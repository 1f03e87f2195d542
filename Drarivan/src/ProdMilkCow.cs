/*
 * Seats characters at a milk cow by slot. sits holds one bit per slot; IsUsable takes the lowest
 * free slot, and Finish clears the mask it is given. The returned parameter carries turn-corrected
 * points and that slot's action time range. The front and back sprite animations are started and
 * stopped together.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProdMilkCow : DecopartsManager {
	
	private int sits = 0;

	[SerializeField]
	private List<Vector3> m_EntryPoint;

	[SerializeField]
	private List<Vector3> m_MiddlePoint;

	[SerializeField]
	private List<Vector3> m_ActionPoint;

	[SerializeField]
	private List<Vector3> m_ExitPoint;

	[SerializeField]
	private List<float> m_MinActionTime;

	[SerializeField]
	private List<float> m_MaxActionTime;

	[SerializeField]
	exSpriteAnimation m_FrontAnimation;

	[SerializeField]
	exSpriteAnimation m_BackAnimation;

	[SerializeField]
	private CharacterState changeState	= CharacterState.Decoparts_ProdMilkCow;

	public class RoutineParam {

		public Vector3 entryPoint;
		
		public Vector3 middlePoint;
		
		public Vector3 actionPoint;
		
		public Vector3 exitPoint;
		
		public float minActionTime;
		
		public float maxActionTime;
		
		public int index;
		
		public int useMask;
	}
	
	//Ruleで使用する入り口を返す.
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_EntryPoint.ToArray() );
	}
	
	//Ruleで使用中がどうかを返す.
	public override bool IsBusy() {
		return (sits != 0);
	}
	
	//全部使用中かどうかを返す.
	public override bool IsAllBusy()
	{
		// The mask comes from the action point count: three points give 7, and the part is all
		// busy when all three low bits are set.
		int work_Len = ((1 << m_ActionPoint.Count) - 1 );
		return ( sits & work_Len ) == work_Len ;
	}

	//エントリーポイント単位で使用中か返す.
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return ( (1<<entryPointIndex & sits) != 0);
	}

	//アニメーション再生中か返す.
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish( int useMask ) {
		sits &= ~useMask;
	}
	
	protected override void Awake() {
		base.Awake();
		sits = 0 ;
	}
	
	//デコパーツの状態（使用できるか）をチェックして、オレの番なら戻り値を返す.
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		// Returns null at once when every slot is taken. No distance to the character is measured
		// below, so any free slot is handed out.
		if(IsAllBusy()) {
			return null ;
		}
		for(int i = 0; i < m_EntryPoint.Count; i++) {
			// Points are only turn-corrected, not passed through TransformPoint. Every list is
			// read with index i, so each needs as many items as m_EntryPoint.
			var entryPoint  = RevisionTurn( m_EntryPoint[i] ) ;
			var middlePoint = RevisionTurn( m_MiddlePoint[i] ) ;
			var actionPoint = RevisionTurn( m_ActionPoint[i] ) ;
			var exitPoint   = RevisionTurn( m_ExitPoint[i] ) ;
			var useMask		= 1 << i;
			if( (useMask & sits) != 0) continue;

			var prm = new RoutineParam() ;
			prm.entryPoint   = entryPoint;	
			prm.middlePoint  = middlePoint;	
			prm.actionPoint  = actionPoint;	
			prm.exitPoint    = exitPoint;
			prm.minActionTime = m_MinActionTime[i];
			prm.maxActionTime = m_MaxActionTime[i];

			prm.index    = i;
			prm.useMask  = useMask;
			sits |= prm.useMask;

			return CreateParam( changeState , prm );
		}
	
		return null ;
	}
	
	public bool IsAnimating() {
	
		// Unity's equality reports a destroyed component as null, so that case and a missing
		// Animation both count as still animating.
		if(this == null) return true;
	
		var animator	= GetComponent<Animation>();

		if(animator == null) return true;
		
		return animator.isPlaying;
	}

	public bool IsFrontOrBackAnimating() {
			return m_FrontAnimation.IsPlaying(m_FrontAnimation.defaultAnimation.name)
				|| m_BackAnimation.IsPlaying(m_BackAnimation.defaultAnimation.name);
	}

	public void PlaySpriteAnimation() {

		// Both animations start only when neither is playing, so a running pair is not restarted.
		if(!IsFrontOrBackAnimating()) {
		
			m_FrontAnimation.Play(m_FrontAnimation.defaultAnimation.name);
			m_BackAnimation.Play(m_BackAnimation.defaultAnimation.name);
		}
	}

	public void StopSpriteAnimation() {
		if(IsFrontOrBackAnimating()) {
		
			m_FrontAnimation.Stop();
			m_BackAnimation.Stop();
		}
	}
}
