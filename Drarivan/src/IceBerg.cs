/*
 * Lets characters slide down an iceberg from one of several entry points and tracks the taken
 * entries with a bit mask. The mask is cleared on Awake and whenever the decoration moves or
 * turns, and Finish clears a single bit. IsUsable claims the first free entry whose turn-adjusted
 * point lies near the character. It returns jump, slide and end positions converted through
 * TransformPoint.
 */
using UnityEngine;

	public class	IceBerg : DecopartsManager
	{

		[SerializeField]
		private	Vector3[]	m_entryPoints;
		[SerializeField]
		private Vector3[] m_jumpPoints;
		[SerializeField]
		private Vector3 m_slideStartPos;
		[SerializeField]
		private Vector3 m_slideEndPos;
		[SerializeField]
		private Vector3 m_endPos;
		[SerializeField]
		private ParticleSystem[] m_particles;

		private int	m_used;

		private void Clear()
		{
			m_used = 0;
		}

		public override Vector3[] GetEntryPoints()
		{
			return	RevisionTurn(m_entryPoints);
		}

		protected override void Awake()
		{
			base.Awake();

			Clear();
		}

		protected override void OnChangePosition()
		{
			Clear();
		}

		protected override void OnChangeTurn()
		{
			Clear();
		}

		public override void TapAction()
		{
			base.TapAction();

			if (m_particles == null)
			{
				return;
			}

			foreach (ParticleSystem particle in m_particles)
			{
				// A system still playing after 9 seconds is restarted from the beginning; a
				// stopped one is simply started.
				if (particle.isPlaying && particle.time > 9)
				{
					particle.Play();
				}
				if (!particle.isPlaying)
				{
					particle.Play();
				}
			}
		}

		public void Finish(int index)
		{
			// The % 32 matches how C# masks int shift counts, so this clears the same bit that
			// IsUsable set.
			m_used	&= (~(1 << index % 32));
		}
		
		protected override Param IsUsable(Character chara)
		{
			//	入り口座標を算出する。
			Vector3 entryPoint;
			Vector3 charaPoint	=	(chara.transform.localPosition - transform.localPosition);
			for(int index = 0; index < m_entryPoints.Length; ++index)
			{
				int usemask;
				
					entryPoint = m_entryPoints[index];
					entryPoint	=	RevisionTurn(entryPoint);

				//	使用中なら判定しない
					usemask	= (1 << index);
					
					if((m_used & usemask) != 0)	
					{
						continue;	
					}

				//	入り口座標-キャラクタ座標

				float dist;
				RoutineParam param;
				Vector2 axis;
					// Only x and y count toward the distance; depth is ignored.
					axis.x	=	entryPoint.x - charaPoint.x;
					axis.y	=	entryPoint.y - charaPoint.y;

					dist	= axis.sqrMagnitude;
					// 0.3 is a squared distance, so the reach is about 0.55 units.
					if( dist > 0.3f )	{ continue; }

					//	使用時に使用済みフラグをたてる。
					m_used |= (usemask);

					param = new RoutineParam();
					param.index = index;

					// Passes the stored, unflipped entry point to TransformPoint, in the same way
					// as the other positions.
					param.entryPoint = TransformPoint(m_entryPoints[index]);

					param.jumpPoints = TransformPoint(m_jumpPoints);
					param.slideStartPos = TransformPoint(m_slideStartPos);
					param.slideEndPos = TransformPoint(m_slideEndPos);
					param.endPoint = TransformPoint(m_endPos);
 		
					return CreateParam(CharacterState.Decoparts_Iceberg, param);
			}
			return	null;
		}

		public class	RoutineParam
		{
			public int	index;

			public	Vector3					entryPoint;		//	スライドの走り込み開始座標

			public Vector3[] jumpPoints;
			public Vector3 slideStartPos;
			public Vector3 slideEndPos;
			public Vector3 endPoint;

		}
}
