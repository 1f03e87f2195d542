/*
 * Lets one character at a time crawl through a tunnel decoration. IsUsable claims the tunnel for a
 * character near either entry point, Finish releases it, and every busy query reports that single
 * flag.
 */
using UnityEngine;
using System;

public class ToyAirTunnel : DecopartsManager
{
	[Serializable]
	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3[]	crawlPath;
		public Vector3		endPoint;
		public bool			front;
	}

	[SerializeField]
	public Vector3[]	entryPoint;

	[SerializeField]
	public Vector3[]	crawlPoint;

	public override Vector3[]	GetEntryPoints()
	{
		return RevisionTurn(this.entryPoint);
	}

	bool busy = false;

	override public bool IsBusy()
	{

		return busy;
	}

	override public bool IsAllBusy()
	{
		return IsBusy();
	}

	override public bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	override public bool	IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsBusy();
	}

	public void Finish()
	{
		busy = false;
	}

	protected override Param IsUsable(Character chara)
	{
		// Refuses the character that used this tunnel less than 10 ago by
		// GameController.GetDiffTime, and anyone while the tunnel is busy.
		if( ( chara.LastUseDecoparts == this ) &&
			( GameController.GetDiffTime( chara.LastUseDecopartsTime ) < 10 ) )
		{
			return null;//直前に使用しているならスルー
		}

		if (busy)
		{
			return null;//使用中はスルー
		}

		Vector3		pos	= RevisionTurn((chara).transform.localPosition - this.transform.localPosition);//対象
		for(int i=0; i<this.entryPoint.Length; ++i)
		{
			Vector3	entry	= this.entryPoint[i];//エントリーポイント
			if( (entry-pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			//エントリー可能！
			RoutineParam	rot	= new RoutineParam();

			rot.entryPoint	= this.TransformPoint( entry );
			rot.crawlPath	= this.TransformPoint( this.crawlPoint ); 
			// Entering at point 1 reverses the crawl path and marks front. The exit is
			// entryPoint[1-i], so this relies on exactly two entry points, at indices 0 and 1.
			if( 1==i )
			{
				Array.Reverse( rot.crawlPath );
			}
			rot.endPoint	= this.TransformPoint( this.entryPoint[ 1-i] );
			rot.front		= ( 1==i ) ? true : false;

			// Stays set until Finish is called, blocking all other characters.
			busy	= true;
			
			return CreateParam(CharacterState.Decoparts_ToyAirTunnel, rot);
		}
		return null;
	}
};
