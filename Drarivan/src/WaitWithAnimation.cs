/*
 * Runs a single-spot part where one character walks to an entry point and waits there. IsUsable
 * admits one character at a time through the m_IsUsing flag and hands over the min and max wait
 * times. StartPlayAnimation plays the listed sprite animations and shows the listed objects.
 * Finish frees the spot and stops and hides them again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 待機するのみのデコパーツ
/// </summary>
public class WaitWithAnimation : DecopartsManager {
	
	public class RoutineParam{
		public Vector3 entryPoint;		// 入場地点
		public Vector3 waitPoint;		// 待機地点
		public Vector3 lookPoint;		// 視線を向ける位置
		public float minWaitTime;
		public float maxWaitTime;
	};

	[System.Serializable]
	public class SpriteAnimationDefs{
		public string name;
		public exSpriteAnimation target;
	}


	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_WaitPoint;
	[SerializeField] private Vector3 m_LookPoint;
	[SerializeField] private float minWaitTime = 5.0f;
	[SerializeField] private float maxWaitTime = 10.0f;
	
	[SerializeField] private List<SpriteAnimationDefs> m_SpriteAnimation;	// 再生するSpriteObjectのアニメーション
	[SerializeField] private List<GameObject> m_SpriteObject;				// 表示、非表示を繰り返すSpriteObject
	
	/// <summary>
	/// Every busy check reports this one flag, since there is only one entry point.
	/// </summary>
	private bool m_IsUsing;		// 使用中か否か
	
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn( new Vector3[]{ m_EntryPoint } );
	}
	public override bool IsBusy(){
		return m_IsUsing;
	}
    public override bool IsAllBusy(){
		return m_IsUsing;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex ){
		return m_IsUsing;
	}
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

	protected override void Awake(){
		base.Awake();
		m_IsUsing = false;
	}
	protected override Param IsUsable(Character chara){
		if( m_IsUsing )
		{
			return null;
		}
		
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );
		// Compares all three axes against the turned entry point; a character farther away than
		// the limit gets null and the spot stays free.
		if( ( entryPoint - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
			return null;
		}
		
		RoutineParam param = new RoutineParam();
		param.entryPoint = entryPoint;
		param.waitPoint = RevisionTurn( m_WaitPoint );
		param.minWaitTime = this.minWaitTime;
		param.maxWaitTime = this.maxWaitTime;
		
		// Set only after the distance test passes, so a rejected character does not block the
		// spot.
		m_IsUsing = true;
		return CreateParam( CharacterState.Decoparts_WaitWithAnimation, param );
	}
	
	public void Finish(){
		m_IsUsing = false;
		// Stopping also hides every object in m_SpriteObject, undoing StartPlayAnimation.
		EndPlayAnimation();
	}
	

	public void StartPlayAnimation()
	{
		m_SpriteAnimation.ForEach( (obj) => { obj.target.Play( obj.name ); } );
		m_SpriteObject.ForEach( (obj) => { obj.SetActive( true ); } );
	}
	public void EndPlayAnimation()
	{
		m_SpriteAnimation.ForEach( (obj) => { obj.target.Stop(); } );
		m_SpriteObject.ForEach( (obj) => { obj.SetActive( false ); } );
	}
}
