/*
 * Drives a tram that stays broken until a builder object finishes its extension, then carries the
 * player to another map. Load restores the builder from a saved start time and completion flag,
 * and GetSaveData reads them back; with no builder the tram counts as repaired. A tap passes a
 * level gate and tutorial hooks, then either boards the tram or shows the repair meter or dialog.
 * The completion callback registered in Start swaps the broken sprites for the normal ones after a
 * second and refreshes missions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Drarivan.Models;

public class TramController : MonoBehaviour
{
	[SerializeField]
	ExtendBuildingObject m_builder;
	[SerializeField]
	MAP_TYPE m_destination = MAP_TYPE.FIRST_MAP;
	[SerializeField]
	List<exSprite> m_normalList;
	[SerializeField]
	List<exSprite> m_brokenList;

	[SerializeField]
	public Transform m_tram;
	[SerializeField]
	Animation m_tapAnim;
	[SerializeField]
	Object m_apronTramPrefab;
	/// <summary>
	/// Set only by SummonApronTram; while it is set, boarding always uses the MoveTram slide.
	/// </summary>
	TramCatController m_apronTram;

	[SerializeField]
	public List<Vector3> m_FromBeachRoute = new List<Vector3>();
	[SerializeField]
	public List<Vector3> m_TramMatrixPositions = new List<Vector3>();
	[SerializeField]
	public List<Vector3> m_TramRidePositions = new List<Vector3>();
	void Start()
	{
		if ( m_builder != null )
		{
			// Registered here so that a repair finishing while this object exists reaches
			// OnEndRepairTram.
			m_builder.SetExtendComplete( OnEndRepairTram );
		}
	}

	public void Load( MapObjectModel.TramModel _data )
	{
		if ( m_builder == null )
		{
			SetRepair( true );
			return;
		}

		// On a visited island that lacks second-island data, the builder is left unset, and
		// OnTapped refuses boarding in the same case.
		if ( FriendIslandController.In() && SaveDataManager.GetSaveData().m_secondIslandData == null )
		{
			return;
		}

		if ( _data == null )
		{
			// With no save yet, the start time is 0 and the builder is not extended, so the tram
			// stays broken.
			m_builder.SetSaveData( 0L, false, true );
		}
		else
		{
			m_builder.SetSaveData( _data.startTime, _data.hasExtended, true );
			if ( _data.hasExtended )
			{
				SetRepair( true );
			}
		}
	}

	public MapObjectModel.TramModel GetSaveData()
	{
		if ( m_builder == null )
		{
			return null;
		}

		MapObjectModel.TramModel data = new MapObjectModel.TramModel();
		data.hasExtended = m_builder.HasExtended();
		data.startTime = m_builder.GetExtendStartTime();

		return data;
	}

	public void OnTapped()
	{
		// The level gate applies only on the player's own island, so visitors may use the tram at
		// any level.
		if ( !FriendIslandController.In() && PlayerController.sInstance.m_Level < Island2Settings.TRAM_UNLOCK_LEVEL )
		{
			TouchController.sInstance.CreateFieldCaution( transform,
			                                              string.Format( GameString.GetString( "FIELDCAUTION0" ),
			              Island2Settings.TRAM_UNLOCK_LEVEL ), Color.black, (int)FieldText.IconType.LOCK );
			return;
		}

		if ( !FriendIslandController.In() &&
		     PlayerController.sInstance.IsFirstMap() && !TutorialController.IsTutorialEnd( "LetsIsland2" ) )
		{
			Tutorial_LetsIsland2.OnTappedTram();
		}

		// A repaired or builderless tram is boarded; otherwise the repair state decides whether
		// the meter or the dialog opens.
		if ( m_builder == null || m_builder.HasExtended() )
		{
			if ( FriendIslandController.In() && SaveDataManager.GetSaveData().m_secondIslandData == null )
			{
				return;
			}

			if ( !FriendIslandController.In() &&
				PlayerController.sInstance.IsSecondMap() && Tutorial_Island2_Tram.sInstance != null )
			{
				Tutorial_Island2_Tram.sInstance.OnTappedTram();
			}

			GetOnTram();
		}
		else
		{
			if ( FriendIslandController.In() )
			{
				return;
			}

			//現在修理中
			if ( m_builder.IsExtending() )
			{
				var anchar = GameCamera.Get().WorldToScreenPoint( transform.position );
				var baselinePos = UICamera.Get().ScreenToWorldPoint( anchar );
				// Projects the tram into UI space and places the meter 100 units left and 20 units
				// down, at depth -50.
				var posmrkSet = new Vector3( baselinePos.x - 100, baselinePos.y - 20, -50 );

				UIController.GrowMeterActiveOn( m_builder, posmrkSet );
			}
			//修理ダイアログ呼ぶ
			else
			{
				UIController.OpenRepairTramDialog( m_builder );
			}
		}
	}

	public bool HasExtended()
	{
		return ( m_builder == null ) ? true : m_builder.HasExtended();
	}

	void GetOnTram()
	{
		if ( m_apronTram != null )
		{
			// An apron tram rides away with the slide. Otherwise, a finished LetsIsland2 tutorial
			// plays the tap animation and loads after 0.33 s, while an unfinished one also slides.
			StartCoroutine( MoveTram( LoadNextScene ) );
		}
		else if ( TutorialController.IsTutorialEnd( "LetsIsland2" ) )
		{
			m_tapAnim.Play();
			StartCoroutine(
				OnAction( 0.33f, () =>
					{
						LoadNextScene();
					} ) );
		}
		else
		{
			StartCoroutine( MoveTram( LoadNextScene ) );
		}
	}

	void LoadNextScene()
	{
		// The leave time and a full save come before the scene change, since the destination and
		// flags set here are read after the load.
		MapController.I.UpdateLeaveTime();

		GameController.SaveAll();
		SaveDataManager.LoadFinishFlag = false;
		GameController.LoadMapNo = ( int )m_destination;
		GameController.TouchCruiseShip = false;

		CustomerManager.ReleaseCustomerPartsTexture();

		// TouchCruiseShip is cleared above and set only when a new customer is waiting.
		if ( CustomerManager.sInstance != null && CustomerManager.sInstance.HasNewCustomer() )
		{
			GameController.TouchCruiseShip = true;
		}

		if ( !FriendIslandController.In() )
		{
			if ( PlayerController.sInstance.IsFirstMap() )
			{
				// Logs the move as from map 1 to 2 or from 2 to 1; any other map logs nothing.
				WebRequest.sInstance.sendMoveIslandActionLog( 1, 2 );
			}
			else if ( PlayerController.sInstance.IsSecondMap() )
			{
				WebRequest.sInstance.sendMoveIslandActionLog( 2, 1 );
			}
		}

		Application.LoadLevel( "SwitchFriendIsland" );
	}

	/// <summary>
	/// Runs the action after the delay; a zero or negative delay runs it on the first step.
	/// </summary>
	IEnumerator OnAction( float _delay, System.Action _action )
	{
		if ( _delay > 0f )
		{
			yield return new WaitForSeconds( _delay );
		}

		if (_action != null)
		{
			_action();
		}
	}

	IEnumerator MoveTram( System.Action _onComplete )
	{
		float t = 0f;
		float _time = 4f;
		Vector3 _target = new Vector3( 33.15f, -35.73f, -45f );
		Vector3 _base = m_tram.position;
		Vector3 v = _target - _base;

		SoundManager.I.Play( SoundManager.SE.ROLLERCOASTER );

		// Progress is sin(t²/T² · π/2) with T = 4, an ease-in toward the fixed target. Once t
		// reaches 3 s, progress is sin(9/16 · π/2) ≈ 0.77 of the way, and the callback fires and
		// the coroutine stops, so it fires once.
		while ( t <= _time )
		{
			// Waits a frame before each step, so the first position uses t = 0.
			yield return null;

			m_tram.position = _base + v * Mathf.Sin( t * t / ( _time * _time ) * ( Mathf.PI / 2f ) );
			t += Time.deltaTime;
			if ( t >= 3f )
			{
				if (_onComplete != null)
				{
					_onComplete();
				}
				yield break;
			}
		}
		m_tram.position = _target;

		if (_onComplete != null)
		{
			_onComplete();
		}
	}

	void OnEndRepairTram()
	{
		// Waits one second before showing the repaired sprites.
		StartCoroutine( RepairTramWait( 1f ) );
	}

	IEnumerator RepairTramWait( float t )
	{
		if ( t > 0f )
		{
			yield return new WaitForSeconds( t );
		}

		SetRepair( true );

		
		// Mission state is refreshed only after the repaired look is applied.
		MissionController.I.UpdateStaticMissionState();
	}

	/// <summary>
	/// Passing true shows every normal sprite and hides every broken one; false does the reverse.
	/// </summary>
	void SetRepair( bool isRepair )
	{
		foreach ( var spr in m_brokenList )
		{
			spr.enabled = !isRepair;
		}

		foreach ( var spr in m_normalList )
		{
			spr.enabled = isRepair;
		}
	}

	public void SummonApronTram()
	{
		var ins = Object.Instantiate( m_apronTramPrefab ) as GameObject;
		// It is parented under m_tram so the MoveTram slide carries it, and its tap is routed back
		// to OnTapped.
		ins.transform.parent = m_tram;
		m_apronTram = ins.GetComponent<TramCatController>();
		m_apronTram.Initialize( false, OnTapped );
	}
}
