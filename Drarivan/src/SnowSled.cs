/*
 * Controls one sled under a SnowyMountain. The sled has a single seat that the mountain fills with
 * Assign and frees with Release. It redraws its child sprites, its flip and its snow spray from
 * each route step passed to UpdateTransform. ResetSledParams hides the spray and sets every sprite
 * back to the mountain's default sprite number.
 */
using UnityEngine;

public class SnowSled : MonoBehaviour
{
	#region 変数
	private const int sitLimitCount = 1;

	[SerializeField] private UnityEngine.GameObject snowSpray;

	private SnowyMountain mountain;

	private Transform anchor;

	[SerializeField] private string spritePrefix = string.Empty;
	[SerializeField] private Animation appearAnimation;
	
	private ParticleEmitter emitter;

	private exSprite[] sledSprites;

	private exSpriteAnimation[] sledAnimations;

	private int[] currentIndexes;

	private int sitCount = 0;

	private CharaTransform charaTransform = new CharaTransform();

	private CharaAnime charaAnime;
	#endregion

	#region public メソッド
	public bool Assign(SnowyMountain.RoutineParam param)
	{
		// Capacity is sitLimitCount, which is one seat. A second Assign before Release returns
		// false and leaves param untouched.
		if (this.Full) return false;

		param.sled = this;

		sitCount++;

		return true;
	}

	public void Release()
	{
		sitCount = 0;
	}

	public bool Full
	{
		get { return sitCount == sitLimitCount; }
	}

	public bool Empty
	{
		get	{ return sitCount == 0;	}
	}
	#endregion

	#region private メソッド
	void Awake()
	{
		// The parent must carry a SnowyMountain and snowSpray must have a ParticleEmitter, because
		// both are read later without null checks.
		mountain	= transform.parent.GetComponent<SnowyMountain>();

		sledSprites = transform.GetComponentsInChildren<exSprite>( true );
		sledAnimations = transform.GetComponentsInChildren<exSpriteAnimation>( true );
		emitter		= snowSpray.GetComponent<ParticleEmitter>();
		
		currentIndexes = new int[ sledSprites.Length ];

		for ( int i = 0;i<currentIndexes.Length;++i )
		{
			// Marks each slot as not yet set, so the first _SetSprite call loads sprites instead
			// of only rescaling them.
			currentIndexes[i] = int.MinValue;
		}
	}

	public void PlayAppearAnimation()
	{
		this.appearAnimation.Play();
	}

	void _SetSprite(SnowyMountain.Route route )
	{
		Vector2 scale = this.sledSprites[ 0 ].scale;

		// The flip combines both directions. A turned mountain with a route marked isTurn cancels
		// out and keeps a positive x scale.
		bool turn = this.mountain.IsTurned() ^ route.isTurn;

		scale.x = turn ? -Mathf.Abs( scale.x ) : Mathf.Abs( scale.x );

		exAtlas atlas = sledSprites[ 0 ].atlas;

		// A route with disableSled returns before the spray or sprites are touched, so they keep
		// their previous state.
		if( route.disableSled ) return;

		if( route.isSpray )
		{
			snowSpray.SetActive( true );
			emitter.worldVelocity = !turn ? new Vector3( 3f, 3f, 0f ) : new Vector3( -3f, 3f, 0f );
		}
		else
		{
			snowSpray.SetActive( false );
		}

		for ( int i = 0; i < sledSprites.Length; i++ )
		{
			exSprite sledSprite = sledSprites[ i ];
			
			// For example, prefix "s_", child name "seat" and spriteIndex 2 give "s_seat_2".
			string spriteName = spritePrefix + sledSprite.name + "_" + route.spriteIndex;
			int spriteIndex = atlas.GetIndexByName( spriteName );
			
			// An unchanged sprite only gets the new scale, so the same image is not loaded again.
			if ( currentIndexes[ i ] == spriteIndex ) { sledSprite.scale = scale; continue; }
			currentIndexes[ i ] = spriteIndex;

			// A negative index hides that child's renderer instead of loading anything.
			if( spriteIndex < 0 )
			{
				sledSprite.GetComponent< Renderer>().enabled = false;
			}
			else
			{
				sledSprite.GetComponent< Renderer >().enabled = true;
				sledSprite.scale = scale;
				
				sledSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName( sledSprite, spriteName, ItemMaterialType.Default );
				sledSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.LOW );
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( sledSprite );
			}
		}
	}

	public CharaTransform GetCharaTransform()
	{
		return this.charaTransform;
	}

	public CharaAnime GetCharaAnime()
	{
		return this.charaAnime;
	}
	
	public void UpdateTransform(SnowyMountain.Route route )
	{
		_SetSprite( route );
	}
	
	public void PlaySledAnimations()
	{
		foreach( var anim in sledAnimations )
		{
			anim.Play( anim.defaultAnimation.name );
		}
	}
	
	public void ResetSledParams()
	{
		snowSpray.SetActive( false );

		foreach ( var sledSprite in sledSprites )
		{
			string spriteName = spritePrefix + sledSprite.name + "_" + mountain.defaultSpriteNum;

			sledSprite.CancelLoad();
			SpriteUtility.SetSpriteFromName( sledSprite, spriteName, ItemMaterialType.Default );
			sledSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.LOW );
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( sledSprite );
		}
	}
	#endregion
}
