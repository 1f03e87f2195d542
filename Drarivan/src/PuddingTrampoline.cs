/*
 * Lets one character at a time use a trampoline. The use flag goes up when IsUsable accepts a
 * character near any entry point, Finish clears it, and every busy query reports it. Tapping plays
 * the Animation on childObject, and IsPlayingAnimation reports the public Jumping flag, which
 * Finish also clears.
 */
using UnityEngine;

public class PuddingTrampoline : DecopartsManager {

	[SerializeField]
	public float	param1;
	[SerializeField]
	public float	param2;
	[SerializeField]
	public float	param3;
	[SerializeField]
	public float	param4;
	[SerializeField]
	public float	param5;
	[SerializeField]
	public float	param6;

	[SerializeField]
	public GameObject	childObject=null;

	[SerializeField]
	private Vector3[] entryPoint = new Vector3[4] {
		new Vector3( 1f, 0.5f, 0.5f),
		new Vector3( 1f,-0.5f,-0.5f),
		new Vector3(-1f, 0.5f, 0.5f),
		new Vector3(-1f,-0.5f,-0.5f),
	};
	[SerializeField]
	private Vector3 jumpPosition = new Vector3(0, 2.0f-0, -0.1f);

	bool use;
	public bool Jumping = false;

	public void Finish() {
		use = false;
		Jumping = false;

	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoint );
	}

	public override bool IsBusy() {
		return use;
	}

	public override bool IsAllBusy() {
		return use;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return IsAllBusy();
	}

	protected override void Awake() {
		base.Awake();

		use = false;
	}

	public override void TapAction ()
	{
		var ani = childObject.GetComponent<Animation>();
		ani.Play();
	}

	public override bool IsPlayingAnimation ()
	{
		return Jumping;
	}

	protected override Param IsUsable( Character chara )
	{
		if (use) {
			return null;
		}

		Vector3 localPos = chara.transform.localPosition - transform.localPosition;

		// どのポイントか探す
		foreach( var ep in entryPoint ) {
			// The whole 3D offset is measured here, z included, against the inherited squared
			// limit.
			if( ( ep - localPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
				continue;
			}

			use = true;
			// The routine gets the whole entry point array, not just the point that matched.
			var routineParam = new RoutineParam() {
				entryPoint = this.entryPoint,
				jumpPosition = this.jumpPosition,
			};

			return CreateParam( CharacterState.Decoparts_PuddingTrampoline, routineParam );
		}

		return null;
	}

	public class RoutineParam {
		public Vector3[] entryPoint;
		public Vector3 jumpPosition;
	}
}
