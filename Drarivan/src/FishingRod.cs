/*
 * Attaches a rod to a character's animated rod holder and drives its bend after each character
 * update. Setup parents the rod, records its tip offset and hooks Sync onto the character event;
 * OnDestroy undoes this. The bend comes from the selected mode: a fixed value, the tip's
 * horizontal movement, the fishing line's 2D length, or the holder's animation value.
 */
using UnityEngine;

public class FishingRod : MonoBehaviour{
	
	public enum MODE{
		SyncTransform,
		Fixed,
		SyncLineLength,
		SyncObjectAnimation,
	}

	public FishingRodParam.Param param;

	private RodAnimeSprite		rodAnimeSprite;
	private Vector3				topPointOffset;
	private Character			chara;
	private CharacterAnimeManager	animeManager;
	private GameObject			fishingRod;
	private ObjectAnimation		objectAnimation;
	private ObjectAnimationManager	objectAnimeManager;

	public FishingLine		Line;
	
	private float			beforePositionX;
	
	[SerializeField]
	private Vector3			offset = new Vector3(0, - 0.7f, 0);

	public MODE		Mode;
	
	public float	FixedBend;
	
	[SerializeField]
	public float	BaseBendSyncLineLength;
	
	[SerializeField]
	public float	MaxBendSyncLineLength;
	
	[SerializeField]
	public float	MinLineLength;
	
	[SerializeField]
	public float	MaxLineLength;
	
	//追加分補正用
	[SerializeField]
	private float param1 = 1.0f;
	
	public void Start(){
		// The rod item is found from the GameObject's name, so the object name must match an item
		// name.
		ItemList rodItem = GameController.GetItemNameByName(name);
		param = FishingController.GetRodParam(rodItem);
	}
	
	public Transform GetTopPointTransform(){
		return rodAnimeSprite.GetTopPointTransform();
	}
	
	/// <summary>
	/// With a null character the rod is detached from any parent, gets no Sync hook, and keeps its
	/// bend unless set elsewhere.
	/// </summary>
	public void Setup(Character chara){
		this.chara					= chara;
		if(chara != null)
		{
			animeManager		= chara.GetComponent<CharacterAnimeManager>();
			fishingRod			= animeManager.AcquireChildObject("FishingRod");
			transform.parent	= fishingRod.transform;
			objectAnimeManager	= chara.GetComponent<ObjectAnimationManager>();
			objectAnimeManager.Register(objectAnimation = fishingRod.GetComponent<ObjectAnimation>());
		}
		else
		{
			transform.parent = null;
		}
		transform.localRotation			= Quaternion.identity;
		transform.localPosition			= offset;
		rodAnimeSprite					= GetComponent<RodAnimeSprite>();
		// The tip offset is captured once, after the rod is placed at its local offset.
		topPointOffset					= rodAnimeSprite.GetTopPointTransform().position - transform.position;
		
		if(chara != null){
			// Seeds the previous tip x so the first Sync in SyncTransform mode does not see a
			// jump.
			beforePositionX					= transform.parent.TransformPoint(topPointOffset).x;
			chara.OnAfterExecuteRoutine		+= Sync;
		}
	}
	
	public float GetBend(){
		return rodAnimeSprite.GetBend();
	}
	
	void OnDestroy()
	{
		if(chara != null)
		{
			objectAnimeManager.Unregister(objectAnimation);
			animeManager.ReleaseChildObject(fishingRod);
			chara.OnAfterExecuteRoutine	-= Sync;
		}
	}
	
	//曲がり具合の補正
	private void Sync(){
		// The tip x is taken through the parent's current transform, so moving the holder moves
		// this value.
		float positionX = transform.parent.TransformPoint(topPointOffset).x;
		switch(Mode){
		case MODE.Fixed:	rodAnimeSprite.SetBend(FixedBend);	break;
		case MODE.SyncTransform:{
			if(beforePositionX != positionX){
				// The bend follows the tip's horizontal movement since the last Sync, scaled by
				// param1. With no movement the last bend is kept.
				rodAnimeSprite.SetBend((positionX - beforePositionX) * param1);
			}
		}break;
		case MODE.SyncLineLength:{
			if(Line != null){
				float length = Line.GetLength2D();
				length = Mathf.Clamp(length, MinLineLength, MaxLineLength);
				// The length is clamped and mapped linearly. With Min 1, Max 5, MaxBend 10, Base 2
				// and length 3, the fraction is 0.5, so the bend is 5 + 2 = 7.
				rodAnimeSprite.SetBend(Mathf.Lerp(0, MaxBendSyncLineLength, (length - MinLineLength) / (MaxLineLength - MinLineLength)) + BaseBendSyncLineLength);
			}
		}break;
		case MODE.SyncObjectAnimation:{
			ObjectAnimation animation = transform.parent.GetComponent<ObjectAnimation>();
			if(animation != null)rodAnimeSprite.SetBend(animation.value);
		}break;
		}
		// Updated in every mode, so switching to SyncTransform compares against the last Sync, not
		// an old position.
		beforePositionX				= positionX;
	}
}
