/*
 * Drives a facility character's sprite animations. PlayAnimation picks clip names by facility ID
 * for the main animation and up to five attached animations, skipping any slot left unassigned.
 * Every frame, Update copies the main clip's playback time onto each active attached clip so they
 * move in step, then adds the parent facility sprite to the object manager's sprite list if it is
 * not already there. For IDs 3, 8 and 10, a coroutine waits for the opening clip to finish and
 * then switches the parts to their follow-on clips.
 */
using UnityEngine;
using System.Collections;

//施設キャラの各アニメーション設定
public class FacilityCharaManager : MonoBehaviour {

	//自体を動かすアニメーション
	public exSpriteAnimation m_ThisAnimation;

	//アタッチオBJアニメーション
	public exSpriteAnimation m_Material_00;
	/// <summary>
	/// Attached part slots 00 to 04; any may be left empty, and every use of a slot checks it for
	/// null first.
	/// </summary>
	public exSpriteAnimation m_Material_01;
	public exSpriteAnimation m_Material_02;
	public exSpriteAnimation m_Material_03;
	public exSpriteAnimation m_Material_04;

	//親の施設
	[SerializeField]
	
	private ProcessingFacilityManager m_ParentFalicity = null;
	/// <summary>
	/// Sprite that Update registers into m_ObjectManager's sprite list; nothing happens while
	/// either reference is unset.
	/// </summary>
	[SerializeField]
	private exSprite m_ParentFacilitySprite = null;

	[SerializeField]
	private ObjectManager m_ObjectManager = null;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		//サブキャラのアニメーションをメインと同じように動かす
		_AsyncAnimation();

		// The Contains check keeps the sprite from being added twice even though this runs every
		// frame. Registration is retried each frame until the object manager's list exists.
		if ( m_ParentFacilitySprite != null && 
		     m_ObjectManager != null &&
		     m_ObjectManager.m_ObjectAllSprite != null && 
		     !m_ObjectManager.m_ObjectAllSprite.Contains( m_ParentFacilitySprite )
		)
		{
			m_ObjectManager.m_ObjectAllSprite.Add( m_ParentFacilitySprite );
		}
	}

	//各施設IDに応じたアニメーション再生
	public void PlayAnimation(int facilityId){
		// Facility IDs run from 0 to 27; any other value only logs an error. Each slot plays only
		// if assigned, so a prefab with fewer attached parts can use the same case.
		switch( facilityId ) {
			//--------------------
		case 0:		//ワッフル
			// IDs 0 and 2 play the same three clip names, as do 8 and 10 below.
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("facility00body");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("facility00hand");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("facility00spatula");
			}
			break;
			//--------------------
		case 1: 	//パン工房
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("bekary");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bekaryPeel");
			}
			break;
			//--------------------
		case 2: 	//アイスロール
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("facility00body");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("facility00hand");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("facility00spatula");
			}
			break;
			//--------------------
		case 3: 	//飛行船
			if (m_ThisAnimation != null){
				// The follow-on coroutine starts only when the main animation exists, because its
				// wait loop polls the main animation's opening clip.
				m_ThisAnimation.Play("flyerStart");
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if (m_Material_00 != null){
				m_Material_00.Play("flyerNetStart");
			}
			break;
			//--------------------
		case 4:		//カレー屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("smoked");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("smokedFan");
			}
			break;
			//--------------------
		case 5:		//肉屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("grill");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("spatula");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("grillhand");
			}
			break;
			//--------------------
		case 6:		//ジュース屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("mixer");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("mixerFoot");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("mixerPedal");
			}
			break;
			//--------------------
		case 7:		//カフェ
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("stewpan");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("wood");
			}
			break;
			//--------------------
		case 8: 	//氷小屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("iceStart");
				// Three opening clips start here, but only the main one is polled. The bowl and
				// hand switch to their loops when the main opening clip ends.
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bowlStart");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("icehandStart");
			}
			break;
			//--------------------
		case 9:		//おさしみ屋
			// Slots 00, 03 and 04 get no Play call here, so they keep whatever clip they already
			// have, which _AsyncAnimation still aligns with the main clip's time.
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("cookingbase");
			}
			//chopsticksはcookingbaseで連動
			if (m_Material_00 != null){
			}
			if (m_Material_01 != null){
				m_Material_01.Play("hand_right");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("knife");
			}
			//connectはcookingbaseで連動
			if (m_Material_03 != null){
			}
			//odekede_aliceはcookingbaseで連動
			if (m_Material_04 != null){
			}
			break;
			//--------------------
		case 10:		//かき氷
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("iceStart");
				StartCoroutine(PlaySecondAnimation(facilityId));
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bowlStart");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("icehandStart");
			}
			break;
			//--------------------
		case 11:		//とうふ屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("tofu_main");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bar");
			}
			break;
			//--------------------
		case 12:		//温泉
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("destroy_steamer");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("kuwa_steamer");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("firewood_back");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("firewood_flont");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("firewood_scum");
			}
			break;
			//--------------------
		case 13:		//ハンバーガー屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("humMain");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("hb");
			}
			if (m_Material_01 != null){
                m_Material_01.Play("te");
            }
            if (m_Material_02 != null){
				m_Material_02.Play("hr");
			}
			break;
        case 14:		// ホットケーキ
            if (m_ThisAnimation != null)
            {
                m_ThisAnimation.Play("pancake");
            }
            if (m_Material_00 != null)
            {
				m_Material_00.Play("kaiten");
            }
            if (m_Material_01 != null)
            {
				m_Material_01.Play("pancakete");
            }
            if (m_Material_02 != null)
            {
				m_Material_02.Play("pancake_hera");
			}
            break;
		case 15:		//スムージー屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("smoothie");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("smoothie_left");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("smoothie_right");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("smoothieAnime");
			}
			break;
		case 16:		//パイ屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("lure");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("blush");
			}
			break;
		case 17:		//お好み焼き屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("nyan");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("left");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("right");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("men");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("pan");
			}
			break;
		case 18:		//BBQ屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("bbqbase");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bbqbq");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("bbqme");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("bbqte");
			}
			break;
		case 19:		//巻き寿司屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("sushi");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("tel");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("ter");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("net");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("sya");
			}
			break;
		case 20:		//サンドイッチ
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("sandwich");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("sandwich_cheeseBunch");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("sandwich_cheese");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("sandwich_handBack");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("sandwich_handFront");
			}
			break;
		case 21:		//おでん
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("oden");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("oden_chikuwa");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("oden_chopsticks");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("odenHandBackMask");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("odenHandFront");
			}
			if (m_Material_04 != null){
				m_Material_04.Play("oden_eyes");
			}
			break;
		case 22:		//チョコクレープ
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("ChoclateFondueBody");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("ChoclateFondueHandBackMask");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("ChoclateFondueLegFront");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("ChocolateaFondueFork");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("ChocolateaFondueHandFront");
			}
			break;
		case 23:		//花屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("floristMain");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("floristFlower");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("floristArmFront");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("floristArmBack");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("floristLegFront");
			}
			break;
		// Reuses the main clip and first two attached clip names of case 17, but plays different
		// clips on slots 02 and 03.
		case 24: //ポテト屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("nyan");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("left");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("right");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("plane");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("chip");
			}
			break;
		case 25: //宝石屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("cookingbase");
			}
			//chopstickはcookingbaseで連動
			if (m_Material_00 != null){
			}
			// As in case 9, slot 00 gets no Play call; only slots 01 and 02 are started with
			// clips.
			if (m_Material_01 != null){
				m_Material_01.Play("jewelry_hand_right");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("jewelry_hammer");
			}
			break;
		case 26: //料亭
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("Ryoutei");
			}
			//chopstickはcookingbaseで連動
			if (m_Material_00 != null){
			}
			if (m_Material_01 != null){
				m_Material_01.Play("RyouteiSaucer");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("RyouteHand");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("RyouteiSalt");
			}
			if (m_Material_04 != null){
				m_Material_04.Play("RyouteiArm");
			}
			break;
		// Uses its own set of clip names, separate from case 17, and fills all five attached
		// slots.
		case 27: //お好み焼き屋
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("Okonomiyaki");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("OkonomiyakiArmFront");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("OkonomiyakiDough");
			}
			if (m_Material_02 != null){
				m_Material_02.Play("OkonomiyakiHandBack");
			}
			if (m_Material_03 != null){
				m_Material_03.Play("OkonomiyakiHandFront");
			}
			if (m_Material_04 != null){
				m_Material_04.Play("OkonomiyakiLegFront");
			}
			break;

		default:
			// Reached for any ID without a case, such as 28 or a negative value; no animation is
			// started.
			Debug.LogError("!!! FacilityCharaManager. Not Set Animation !!!");
			break;
		}
	}
	
	//各施設IDに応じたアニメーション再生の時間が重要なアニメーション
	//	メインのアニメーション再生が終わってから、時間をかけて再生させる
	public IEnumerator PlaySecondAnimation(int facilityId){
		// Runs as a coroutine started by PlayAnimation. For IDs 3, 8 and 10 it yields one frame at
		// a time while the opening clip still plays, then plays the follow-on clips on the main
		// and attached animations. Other IDs end at once.
		switch( facilityId ) {
		case 3: 	//飛行船
			// The wait ends once the opening clip is no longer reported as playing. Because this
			// is a coroutine on this component, deactivating or destroying the object stops it
			// before the switch.
			while (m_ThisAnimation.IsPlaying("flyerStart")) {
				yield return null;
			}
			
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("flyer");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("flyerNet");
			}
			break;
		case 8: 	//氷小屋
			while (m_ThisAnimation.IsPlaying("iceStart")) {
				yield return null;
			}
			
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("ice");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bowl");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("icehand");
			}
			break;
		case 10: 	//かき氷
			while (m_ThisAnimation.IsPlaying("iceStart")) {
				yield return null;
			}
			
			if (m_ThisAnimation != null){
				m_ThisAnimation.Play("ice");
			}
			if (m_Material_00 != null){
				m_Material_00.Play("bowl");
			}
			if (m_Material_01 != null){
				m_Material_01.Play("icehand");
			}
			break;

		default:
			break;
		}
	}
	
	//エディタ用：アタッチ材料のオブジェクトのオンオフを切り替え
	public void AllMaterialActiveOnOff(bool flag){
		if (m_Material_00 != null){
			m_Material_00.gameObject.SetActive(flag);
		}
		if (m_Material_01 != null){
			m_Material_01.gameObject.SetActive(flag);
		}
		if (m_Material_02 != null){
			m_Material_02.gameObject.SetActive(flag);
		}
		if (m_Material_03 != null){
			m_Material_03.gameObject.SetActive(flag);
		}
		if (m_Material_04 != null){
			m_Material_04.gameObject.SetActive(flag);
		}
	}

	//アタッチオブジェクトのアニメーションを同期します
	public void _AsyncAnimation()
	{
		// Nothing is synced while the main animation is missing, its own object is inactive, or it
		// has no current clip. activeSelf ignores parents, so an inactive parent alone does not
		// stop syncing.
		if (m_ThisAnimation == null || m_ThisAnimation.gameObject.activeSelf == false ||
		    m_ThisAnimation.GetCurrentAnimation() == null)
			return; 

		//----------------
		//アニメーション同期
		exSpriteAnimation[] m_MaterialAnimations = {
			m_Material_00,
			m_Material_01,
			m_Material_02,
			m_Material_03,
			m_Material_04,
		};
		
		// Example: if the main clip is at 1.25 seconds, every active attached animation with a
		// current clip is set to 1.25 seconds this frame, so attached clips follow the main clip's
		// timeline rather than their own. The array above is rebuilt on each call, so changes to
		// the slot fields are picked up.
		float nowTime = m_ThisAnimation.GetCurrentAnimation().time;
		
		foreach (var materialAnimation in m_MaterialAnimations){
			if (materialAnimation != null && materialAnimation.gameObject.activeSelf
			    && materialAnimation.GetCurrentAnimation() != null){
				materialAnimation.GetCurrentAnimation().time = nowTime;
			}
		}
	}
	
	//親施設を取得
	public ProcessingFacilityManager GetParentFacility(){
		// Returns the serialized reference as set in the inspector; it is null when none is
		// assigned.
		return m_ParentFalicity;
	}
	
}
