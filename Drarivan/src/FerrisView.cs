/*
 * Sets a ferris wheel's ring mesh and gondolas to match a wheel angle. Awake caches each gondola's
 * FerrisGondola component and applies gondolaScale. After that, SetRotate tilts the ring by a
 * fixed view rotation that is mirrored by ferris.IsTurned() and spins it about its local Z axis.
 * It then places each gondola on a circle of ringRadius at its own slot angle, with a fixed depth
 * of gondolaZ.
 */
using UnityEngine;


[ExecuteInEditMode()]
public class FerrisView : MonoBehaviour
{
	[SerializeField]
	float	ringRadius = 5.0f;
	[SerializeField]
	int		ringParition = 12;

	[SerializeField]
	exAtlas	ringSpriteAtlas;
	[SerializeField]
	string	ringSpriteName;
	[SerializeField]
	GameObject	ringMeshObject;
	[SerializeField]
	GameObject[] gondolas;
	[SerializeField]
	float[] gondolaPositionAngle;
	[SerializeField]
	Vector3 gondolaOffset;
	[SerializeField]
	float gondolaZ;
	[SerializeField]
	Vector2 gondolaScale = new Vector2( 0.033f, 0.033f );

	FerrisGondola[] ferrisGondola;
	Quaternion		eyeRotate;

	Ferris ferris;
	
	public FerrisGondola[] GetGondolas()
	{
		return ferrisGondola;
	}
	
	void _Initialize()
	{
		ferris = GetComponent<Ferris>();
		
		// Parallel to gondolas; an entry stays null when that object has no FerrisGondola
		// component.
		ferrisGondola = new FerrisGondola[gondolas.Length];
		for( int i = 0; i < gondolas.Length; ++i )
		{
			ferrisGondola[i] = gondolas[i].GetComponent<FerrisGondola>();
			
			if( ferrisGondola[i] != null )
			{
				ferrisGondola[i].SetSpriteScale( gondolaScale );
			}
		}
		
		ringMeshObject.transform.localRotation = eyeRotate;
	}
	
	// 0.0f ~ 360.0f
	public void SetRotate( float angle )
	{
		bool is_turn = ferris.IsTurned();
		
		// The view tilt is 30 degrees about X followed by plus or minus 45 degrees about Y, and
		// the turned state picks the sign.
		eyeRotate = Quaternion.Euler( 30, 0, 0 ) * ( is_turn ? Quaternion.Euler( 0, 45, 0 ) : Quaternion.Euler( 0, -45, 0 ) );
		// The spin is applied in the ring's own frame before the tilt, and its axis flips when
		// turned.
		Quaternion rot = eyeRotate * Quaternion.AngleAxis( angle, is_turn ? new Vector3( 0,0,-1 ) : new Vector3( 0,0,1 ) );
		ringMeshObject.transform.localRotation = rot;
		
		Vector3 base_posiiton = ferris.RevisionTurn( gondolaOffset ) + ringMeshObject.transform.localPosition;
		
		// The loop is bounded by gondolaPositionAngle, so gondolas and ferrisGondola need at least
		// as many elements, and each ferrisGondola entry used must be non-null.
		for( int i = 0; i < gondolaPositionAngle.Length; ++i )
		{
			// For example, a wheel angle of 90 and a slot offset of 30 give the gondola an Angle
			// of 120.
			ferrisGondola[i].Angle = angle + gondolaPositionAngle[i];
			
			float radians = gondolaPositionAngle[i] * Mathf.Deg2Rad;
			// The wheel angle is not added here because rot already carries it. With ringRadius 5
			// and slot 0 this gives (5,0), or (-5,0) when turned.
			float x = Mathf.Cos( radians ) * ( is_turn ?  -ringRadius : ringRadius );
			float y = Mathf.Sin( radians ) * ringRadius;
			
			Vector3 local_position = rot * new Vector3( x, y, 0 ) + base_posiiton;
			// Overwrites the rotated depth so every gondola shares one z.
			local_position.z = gondolaZ;
			gondolas[i].transform.localPosition = local_position;
		}
	}

	void Awake()
	{
		_Initialize();
	}
}
