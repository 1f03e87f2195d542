/*
 * Moves a train along the workshop belt over a fixed ten seconds, showing the part chosen by its
 * current belt segment. The workshop pool calls Init to park and hide it and SetUsed(true) to
 * start it. Update then moves it with GetBeltLinePos until its time runs out and CheckFinish turns
 * true.
 */
using UnityEngine;

public class ToyWorkShop_Train : MonoBehaviour {

	public enum BOX_STATE
	{
		TRAIN1WOOD = 0,
		TRAIN1,
		TRAIN2,
		TRAIN3,
		TRAIN4,
		TRAIN5,
		TRAIN5_1,
		TRAIN6,
		NUM,
	}

	public GameObject[] TrainParts;
	public float Work1Start;
	public float Work1End;
	public float Work2Start;
	public float Work2End;

	private bool m_Used;	// 使用中かどうか？
	private ToyWorkShop m_ToyWorkShop;
	private float m_Time;
	private float m_TimeMax;
	private bool m_FinishFlag;

	public void Init( ToyWorkShop fac )
	{
		this.m_ToyWorkShop = fac;
		this.m_Time = 0.0f;
		this.m_TimeMax = 10.0f;
		this.m_FinishFlag = false;

		SetUsed( false );

		if( m_ToyWorkShop != null )
		{
			ToyWorkShop.BeltLineParam prm = null;
			// Placed at the belt start, then hidden by Hide below, so an idle train shows nothing.
			this.transform.localPosition = m_ToyWorkShop.GetBeltLinePos( 0f, ref prm );
			SetVisual( prm );
		}

		Hide();
	}

	public bool CheckFinish()
	{
		return m_FinishFlag;
	}


    private void SetVisual( ToyWorkShop.BeltLineParam prm )
	{
		Hide();
		if( prm != null )
		{
			// The segment's state is used as an index, so TrainParts needs an entry for every
			// state used in the belt data.
			TrainParts[(int)prm.state].SetActive( true );
		}
	}


	public void SetUsed( bool use )
	{
		m_Used = use;
	}

	public bool IsUsed()
	{
		return m_Used;
	}

	public void Hide()
	{
		for( int i = 0; i < TrainParts.Length; i++ )
		{
			TrainParts[i].SetActive( false );
		}
	}

	public bool CheckStop()
	{
		if( m_Time >= m_TimeMax )
		{
			return true;
		}
		return false;
	}


	void Update () 
	{
		if( m_Used == false )
		{
			return ;
		}

		m_Time += Time.deltaTime;

		if( m_Time >= m_TimeMax )
		{
			m_Time = m_TimeMax;
			m_FinishFlag = true;
		}

		if( m_ToyWorkShop != null )
		{
			ToyWorkShop.BeltLineParam prm = null;
			// Progress is elapsed time over total time, e.g. 2.5 s of 10 gives 0.25 of the belt
			// length.
			this.transform.localPosition = m_ToyWorkShop.GetBeltLinePos( m_Time / m_TimeMax, ref prm );
			SetVisual( prm );
		}
	}

	public bool CheckWork1()
	{
		if( !IsUsed() ) return false;

		// Window bounds are seconds since release, both inclusive.
		if( Work1Start <= m_Time && Work1End >= m_Time )
		{
			return true;
		}
		return false;
	}

	public bool CheckWork2()
	{
		if( !IsUsed() ) return false;

		if( Work2Start <= m_Time && Work2End >= m_Time )
		{
			return true;
		}
		return false;
	}



}
