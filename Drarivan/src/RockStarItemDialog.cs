/*
 * Shows a reward dialog for an item and count read from a RockManager, then starts every Animation
 * found under the dialog. StartOpen disables the close button, and only FinishEffects turns it
 * back on, so the dialog cannot be closed before the reward effects end. On close, coins are added
 * locally and rubies trigger a user-data request. The dialog then closes by name, the cracker
 * particles are hidden, and FinishClose deactivates the object.
 */
using UnityEngine;

public class RockStarItemDialog : DialogBase
{
	// Inspector参照
	public ItemIconSprite m_ItemSprite;
	public Transform m_Crackers;
	public BoxCollider m_CloseButton;
	public TextMeshHelper m_ItemCountFont;
	public exSpriteBorder m_ItemCountBg;
	
	[SerializeField]
	private exSprite[]	m_LoadSprites = null;

	// アイテム
	private ItemList m_Item;

	// アイテム数
	private int m_ItemCount;


	/// <summary>
	/// ダイアログを開く際の処理を記述してください.
	/// このダイアログを開いた直後(スプライトのアニメーション開始前)
	/// に呼び出されるメソッドです.
	/// </summary>
	protected override void StartOpen()
	{
		m_CloseButton.enabled = false;

		for (int i = 0; i < m_LoadSprites.Length; ++i)
		{
			m_LoadSprites[i].CreateMeshIfNeeded();
		}
	}

	/// <summary>
	/// ダイアログを開き終えた後の処理を記述してください.
	/// このダイアログのスプライトなどのアニメーションに対
	/// するスクリプトに必要な処理を記述してください.
	/// </summary>
	protected override void Opened()
	{
		CheckTouch();
	}

	/// <summary>
	/// ダイアログを閉じ終えた際の処理を記述してください.
	/// このダイアログのスプライトなどのアニメーションに対
	/// するスクリプトに必要な処理を記述してください.
	/// </summary>
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ボタンが押された際の処理を記述してください.
	/// </summary>
	/// <param name="iButton">親スクリプト 詳細はButtonManager.cs参照</param>
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			// The enabled flag is a one-shot guard. It is cleared at once so a second release
			// cannot run the reward handling again.
			if (m_CloseButton.enabled)
			{
				m_CloseButton.enabled = false;
				// Items other than COIN and RUBY need no extra step before the dialog closes.
				switch (m_Item)
				{
				case ItemList.COIN:
					//コインは即時反映してもよさそう
					PlayerController.AddDummyMoney(m_ItemCount, true);
					break;
				case ItemList.RUBY:
					// コインを付与したが、即時反映は難しそうなのでAPI叩くてリクエストする
					WebRequest.sInstance.GetUserData(null, null, true);
					break;
				}

				UIController.CloseDialog(name);

				HideClackerParticle();
			}
			break;
		}
	}

	public void SetItemInfo(RockManager rockStar)
	{
		// ロックスターの情報が格納されている
		m_Item = rockStar.m_RockStarItem;
		m_ItemCount = rockStar.m_RockStarItemCount;
		m_ItemCountFont.SetText(m_ItemCount.ToString());
		// Width changes by 20 for each digit above two. A count of 5 gives 120 - 20 = 100, and a
		// count of 1500 gives 120 + 40 = 160.
		m_ItemCountBg.width = 120.0f + (m_ItemCount.ToString().Length - 2) * 20.0f;

		m_ItemSprite.GetComponent<exSprite>().color = Color.white;

		// Pinwheel items are sized 250 by 250, and every other item 300 by 300.
		switch (m_Item)
		{
		// 風車の場合
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
			m_ItemSprite.SetSprite(m_Item, new Vector2(250.0f, 250.0f));
			break;
		default:
			m_ItemSprite.SetSprite(m_Item, new Vector2(300.0f, 300.0f));
			break;
		}
		
		// スプライトを設置.
		m_ItemSprite.SetSprite(m_Item, null);

		StartAnimation(this.transform);
	}

	/// <summary>
	/// 獲得演出 終了時に呼ばれる
	/// </summary>
	public void FinishEffects()
	{
		m_CloseButton.enabled = true;
	}

	// クラッカーパーティクル表示
	private void ShowClackerParticle()
	{
		// パーティクルの表示 隠すのは演出終了時だからここにはなし
		UIController.sInstance.ShowClackerParticle(null);
	}

	// クラッカーパーティクル 非表示
	private void HideClackerParticle()
	{
		// クラッカーパーティクルを消す
		UIController.sInstance.HideClackerParticle();
	}


	/// <summary>
	/// Walks the hierarchy depth-first and plays each descendant's default clip unless it is
	/// already playing. The root transform itself is not checked, only its children and their
	/// descendants.
	/// </summary>
	public void StartAnimation(Transform obj)
	{
		foreach (Transform child in obj)
		{
			if (child.GetComponent<Animation>() != null)
			{
				AnimationClip clip = child.GetComponent<Animation>().clip;
				if (child.GetComponent<Animation>().isPlaying != true)
				{
					child.GetComponent<Animation>().Play(clip.name);
				}
			}
			StartAnimation(child);
		} 
	}

	/// <summary>
	/// 太鼓サウンドを流す
	/// </summary>
	private void PlayDrumroll()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(
			SoundManager.SE.DRUMROLLSHORT
			, -1
		);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
