/*
 * Spawns fish for a fishing point and coordinates their escape. Summon turns the bait into
 * parameters and runs a coroutine that creates param.Summon fish, 0.1 to 0.5 s apart. Each fish is
 * drawn by a rarity lottery, or is forced to the gold fish in a tutorial mode. The escape methods
 * walk this transform's children and expect a Fish on each one.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// 魚の全体管理
/// </summary>
public class FishManager : MonoBehaviour {

	//-----------------------------------------------
	// Link

	[SerializeField]
	FishingPoint point;			// 釣りポイント
	[SerializeField]
	GameObject fishPrefab;		// 魚prefab

	//-----------------------------------------------
	// Field

	bool escaping;				// 魚が逃げているかどうか

	//-----------------------------------------------
	// Function	

	/// <summary>
	/// 魚を生成する
	/// </summary>
	public void Summon( ItemList bait ){
		StartCoroutine( _SummonRoutine( FishingController.GetFishingBaitParam( bait ) ) );
	}
	
	/// <summary>
	/// フィッシュレアのくじ引き
	/// </summary>
	FishRare LotFishRare( FishingBaitParam.Param param ){
		int iterator = 0;
		// This is a weighted draw where each ratio is subtracted until lucky falls inside one
		// bucket. For example, with Ratio {5,3,2} and lucky 6: since 6≥5, lucky becomes 1, and 1<3
		// returns index 1. SumRatio must equal the sum of Ratio.
		int lucky = Random.Range( 0, param.SumRatio );
		while( param.Ratio[ iterator ] <= lucky ){
			lucky -= param.Ratio[ iterator ++ ];
		}
		return (FishRare)iterator;
	}

	/// <summary>
	/// 魚種くじ引き
	/// </summary>
	FishListParam.InnerClass LotFishListParam( FishingBaitParam.Param param ){
		// 特定の魚だけの場合そのデータだけを返す
		if( ( param.targetFishOnly != null ) && !string.IsNullOrEmpty( param.targetFishOnly ) && System.Enum.IsDefined( typeof(ItemList), param.targetFishOnly ) ){
			ItemList itemList = (ItemList)System.Enum.Parse( typeof(ItemList), param.targetFishOnly );
			FishListParam.InnerClass targetFishParam = FishingController.GetFishParam( itemList );
			if( targetFishParam != null ){
				return targetFishParam;
			}
		}

		// ５回くじを引く
		for( int i = 0; i < 5; i++ ){
			// レアリティを抽選する
			FishRare fishRare = LotFishRare( param );

			// 対象魚情報
			FishListParam.InnerClass[] candidate = FishingController.GetFishParam( fishRare, param.ObjectName );

			// 対象魚種が０の場合とりなおし
			if( ( candidate == null ) || ( candidate.Length == 0 ) ){
				continue;
			}

			// 金魚制限が掛かっている場合
			if( param.isGoldFishLimitEnable ){

				// 出現条件を満たしていて抽選にも通った場合は金魚を返す
				if( FishingController.sInstance.IsGoldFishSpawanable() && FishingController.sInstance.LotGoldFish() ){

				// 金魚以外を返す処理
				}else{
					// 金魚以外を抽出する
					candidate = candidate.Where( fish => !FishListParam.IsGoldFish( fish.Name ) ).ToArray();

					// 金魚を除いた結果がなかった場合は振り直し
					if( candidate.Length == 0 ){
						// When gold fish are limited and either the spawn check or the lottery
						// fails, gold fish are removed from the list, and an empty result costs
						// one of the five attempts. When both checks pass, the full list is kept.
						continue;
					}
				}
			}

			// 対象魚種をランダムで返す
			return candidate[ Random.Range( 0, candidate.Length ) ];
		}
		// Reached only after five failed attempts. _CreateFish ignores null, so that summon slot
		// yields no fish.
		return null;
	}
	
	public FishListParam.InnerClass Debug_LotFishListParam( FishingBaitParam.Param param ){
		return this.LotFishListParam( param );
	}
	
	/// <summary>
	/// 魚を生成するコルーチン
	/// </summary>
	IEnumerator _SummonRoutine( FishingBaitParam.Param param ){
		// Until the gold fish tutorial is finished and while its mode is active, every summoned
		// fish is the gold fish.
		if( !TutorialController.IsTutorialEnd( "FishingGoldenFish" ) && Tutorial_FishingGoldenFish.IsGoldFishMode() ){
			for( int i = 0; i < param.Summon; i++ ){
				this._CreateFish( FishingController.GetFishParam( ItemList.FISHFISHGOLD1 ) );
				yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
			}
		}else{
			for( int i = 0; i < param.Summon; i++ ){
				this._CreateFish( this.LotFishListParam( param ) );
				yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ) );
			}
		}
	}

	/// <summary>
	/// 魚生成
	/// </summary>
	void _CreateFish( FishListParam.InnerClass info ){
		if( info == null ){
			return;
		}

		GameObject fishObject 	= Instantiate( fishPrefab );
		Fish fish 				= fishObject.GetComponent<Fish>();
		FishPath fishPath		= this.GetComponent<FishPath>();
		fish.Setup( point, info, this.transform, fishPath );
	}

	/// <summary>
	/// 全部逃げる
	/// </summary>
	public void AllFishEscape(){
		// Every child fish flees toward this manager's own position.
		Vector3 escapeTarget = this.transform.position;
		foreach( Transform child in this.transform ){
			child.GetComponent<Fish>().Escape( escapeTarget, true );
		}
	}

	/// <summary>
	/// 選択魚以外を逃がす
	/// </summary>
	public void OtherFishEscape( Fish targetFish, bool destroy ){
		GameObject targetObject		= targetFish.gameObject;
		Vector3 escapeTarget		= targetFish.transform.position;
		foreach( Transform child in this.transform ){
			// 対象魚は除く
			if( child.gameObject != targetObject ){
				child.GetComponent<Fish>().Escape( escapeTarget, destroy );
			}
		}
		// Lets OtherFishResume act once; further resume calls do nothing until the next escape.
		escaping = true;
	}

	/// <summary>
	/// 他魚釣り再開
	/// </summary>
	public void OtherFishResume() {
		if ( escaping == false ) return;

		foreach ( Transform child in transform ) {
			child.GetComponent<Fish>().ResumeEscape();
		}

		escaping = false;
	}
}
