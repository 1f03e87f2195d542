/*
 * Controls a post office decoration whose door and light are reference counted. Several users can
 * open the door or turn on the light, and each goes back only when the last user releases it.
 * Reset zeroes both counters, closes the door, turns off the light, hides both letters and then
 * calls the base Finish.
 */
using UnityEngine;

public class PostOffice : CommonDeco
{
    [SerializeField] private GameObject m_closedDoor;
    [SerializeField] private GameObject m_openedDoor;
    [SerializeField] private GameObject m_light;
    [SerializeField] private GameObject m_doorLight;
    [SerializeField] private exSprite m_letterWhite;
    [SerializeField] private exSprite m_letterPink;

    private int m_openCount;
    private int m_inCount;

	//================================================================================
	public void Reset( int index )
	{
		m_openCount = 0;
		m_inCount = 0;
		// CloseDoor takes the count to -1, and OpenDoor clamps that back to 0 before counting.
		CloseDoor();
		SetLight( false );
		ShowLetter( true, false );
		ShowLetter( false, false );
		base.Finish( index );
	}
	//-------------------------------------------------
	// 封筒を表示する
	//-------------------------------------------------
	public void ShowLetter( bool isPink, bool isEnable )
    {
		//封筒を表示する場合
		//ピンクの場合
		if(isPink){
			m_letterPink.gameObject.SetActive( isEnable );
			// The shear signs flip when the part is turned, mirroring the letter.
			m_letterPink.shear = new Vector2( !IsTurned() ? 0.4f: -0.4f, !IsTurned() ? -0.49f: 0.49f );
		}
		//白の場合
		else {
			m_letterWhite.gameObject.SetActive( isEnable );
			m_letterWhite.shear = new Vector2( !IsTurned() ? 0.4f: -0.4f, !IsTurned() ? -0.49f: 0.49f );
		}
    }

	//-------------------------------------------------
	// ドアを開く
	//-------------------------------------------------
	public void OpenDoor()
    {
		if( m_openCount < 0 )
		{
			m_openCount = 0;
		}

		m_openCount++;
        m_closedDoor.SetActive( false );
        m_openedDoor.SetActive( true );
    }

	//-------------------------------------------------
	// ドアを閉める
	//-------------------------------------------------
	public void CloseDoor()
    {
		// Example: two OpenDoor calls give 2; one CloseDoor leaves 1 and the door stays open, and
		// the second brings it to 0 and closes the door.
		--m_openCount;
		
		if( 0 < m_openCount )
		{
			return;
		}

        m_closedDoor.SetActive( true );
        m_openedDoor.SetActive( false );
    }

	//-------------------------------------------------
	// 光をセットする
	//-------------------------------------------------
	public void SetLight( bool isEnable )
    {
		// The counter never drops below 0. Turning on always activates both lights, while turning
		// off does so only once the count is back to 0.
		m_inCount = Mathf.Max( 0, m_inCount + ( isEnable == false ? -1 : 1 ) );

        if( isEnable == false && 0 < m_inCount )
        {
            return;
        }

        m_light.SetActive( isEnable );
        m_doorLight.SetActive( isEnable );
    }
}
