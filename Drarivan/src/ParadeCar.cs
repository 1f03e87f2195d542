/*
 * Draws a parade car as a front and a back sprite. UpdateSprite picks up or down textures by
 * facing and mirrors x for right-facing directions. It loads textures named by an Easter16Parade
 * component, using base names for car 0 and trace names for followers. Renderers stay hidden until
 * UpdateBase sees the dynamic load and blit finish.
 */
using DynamicAtlas;


using UnityEngine;

public class ParadeCar : ParadeCarBase
{
	/// <summary>
	/// Optional; without it, RootSearchAction does nothing.
	/// </summary>
	public GameObject	particlePrefab;
	public exSprite		frontSprite;
	public exSprite		backSprite;

	/// <summary>
	/// Local offset of the spawned particle under this car.
	/// </summary>
	public Vector3		particlePosition = Vector3.zero;

	/// <summary>	移動開始時アクション	</summary>
	public override void RootSearchAction()
	{
		if( particlePrefab == null )	{ return; }								// パーティクルなし
		if(!CheckRideChara())			{ return; }								// 乗車なし

		GameObject particle = GameObject.Instantiate( particlePrefab );// 生成
		if( particle == null )				{ return; }								// 失敗

		// Parenting makes the particle follow the car as it moves.
		particle.SetParent( transform );												// 親設定
		particle.transform.localPosition = particlePosition;							// 位置同期
	}

	/// <summary>	スプライト色クリア	</summary>
	public override void ClearSpriteColor()
	{
		if( frontSprite != null )	{ frontSprite.color = Color.white; }
		if( backSprite != null )	{ backSprite.color = Color.white; }

	}

	/// <summary>	スプライト更新	</summary>
	public override void UpdateSprite()
	{
		Vector2 frontScale = Vector2.one;
		Vector2 backScale = Vector2.one;

		if( frontSprite != null )	{ frontScale = frontSprite.scale; }
		if( backSprite != null )	{ backScale = backSprite.scale; }

		// Back and Front force positive x, BackRight and Right force negative, and any other
		// direction keeps the current sign.
		if( nowDirection == Character.DIRECTION.Back ||
			nowDirection == Character.DIRECTION.Front )
		{
			frontScale.x = Mathf.Abs( frontScale.x );
		}
		if( nowDirection == Character.DIRECTION.BackRight ||
			nowDirection == Character.DIRECTION.Right )
		{
			frontScale.x = -Mathf.Abs( frontScale.x );
		}

		ParadeBase.TEXTURE_KIND texKindFront = ParadeBase.TEXTURE_KIND.NONE;
		ParadeBase.TEXTURE_KIND texKindBack = ParadeBase.TEXTURE_KIND.NONE;

		// A facing in neither group leaves both kinds NONE.
		if( nowDirection == Character.DIRECTION.Back ||
			nowDirection == Character.DIRECTION.BackRight )
		{
			texKindFront = ParadeBase.TEXTURE_KIND.FRONT_LEFT_U;
			texKindBack = ParadeBase.TEXTURE_KIND.BACK_LEFT_U;
		}
		if( nowDirection == Character.DIRECTION.Front ||
			nowDirection == Character.DIRECTION.Right )
		{
			texKindFront = ParadeBase.TEXTURE_KIND.FRONT_LEFT_D;
			texKindBack = ParadeBase.TEXTURE_KIND.BACK_LEFT_D;
		}

		if( frontSprite != null ) { frontSprite.scale = frontScale; }
		// The back sprite takes the front scale so that both mirror together.
		if( backSprite != null ) { backSprite.scale = frontScale; }

		Easter16Parade easterParade = parade.GetComponent<Easter16Parade>();
		if( easterParade != null )
		{
			if( frontSprite != null )
			{
				// Cancelling first replaces any pending load with the new texture name.
				frontSprite.CancelLoad();

				SpriteUtility.SetSpriteFromName(
					frontSprite,
					( carNumber == 0 ) ? easterParade.baseTextureName[(int)texKindFront] : easterParade.traceTextureName[(int)texKindFront],
					ItemMaterialType.Default );

				frontSprite.LoadDynamicSprite();
				// Hidden until UpdateBase reports the sprite is loaded and blitted.
				frontSprite.GetComponent<Renderer>().enabled = false;
			}

			if( backSprite != null )
			{
				backSprite.CancelLoad();

				SpriteUtility.SetSpriteFromName(
					backSprite,
					( carNumber == 0 ) ? easterParade.baseTextureName[(int)texKindBack] : easterParade.traceTextureName[(int)texKindBack],
					ItemMaterialType.Default );

				backSprite.LoadDynamicSprite();
				backSprite.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	/// <summary>	キャラアニメ情報更新	</summary>
	public override void UpdateCharaAnime( bool force = false )
	{
		// 移動中は乗り物専用のアニメを再生

		if( IsMoving() )
		{
			// Only while moving, Back and BackRight play GladMute2 and all others play Dance;
			// otherwise charaAnime is left unchanged.
			if( nowDirection == Character.DIRECTION.Back ||
				nowDirection == Character.DIRECTION.BackRight )
			{
				charaAnime = CharaAnime.GladMute2;
			}
			else
			{
				charaAnime = CharaAnime.Dance;
			}
		}
	}

	/// <summary>	스프라이트 색정보	</summary>
	public override void SetSpriteColor( Color col, float per )
	{
		// per 0 gives white and 1 gives col; red at 0.5 gives (1, 0.5, 0.5).
		if( frontSprite != null ) { frontSprite.color = Color.Lerp( Color.white, col, per ); }
		if( backSprite != null ) { backSprite.color = Color.Lerp( Color.white, col, per ); }
	}

	/// <summary>	[更新]  </summary>
	public override void UpdateBase()
	{
		// Checked on every call, so each renderer turns on once its load and blit complete.
		if( frontSprite != null && frontSprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete( frontSprite ) )
		{
			frontSprite.GetComponent<Renderer>().enabled = true;
		}

		if( backSprite != null && backSprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete( backSprite ) )
		{
			backSprite.GetComponent<Renderer>().enabled = true;
		}
	}
}
