/*
 * Start sets grid size, animation time and character state, then calls SetRideCharaList with null
 * for each rider slot of each car, using one index that runs across all cars; GetCarsPosition
 * negates x for cars whose IsHTurn is true.
 */
using UnityEngine;

public class Easter16Parade : ParadeBase
{
	/// <summary>上段にぶら下げる用のアニメ名</summary>
	[SerializeField]
	public string[] baseTextureName;
	/// <summary>上段にぶら下げる用のアニメ名</summary>
	[SerializeField]
	public string[] traceTextureName;

	void Start()
	{
		SetGridSize(1);
		SetAnimeTime(1f);
		SetCharacterState(CharacterState.Decoparts_Easter16Parade);
		int index = 0;
		for( int i = 0; i < paradeCars.Length; i++ )
		{
			for( int j = 0; j < paradeCars[i].nyankoPos.Length; j++ )
			{
				paradeCars[i].SetRideCharaList( null, index, j );
				index++;
			}
		}
	}

	protected override Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		if( parade.IsHTurn() )
		{
			pos.x = -pos.x;
		}
		return pos;
	}
}
