/*
 * Lays out the flower-bed popup from the number of flower seeds the player can use. GetEnableCount
 * gives that number, and SetUI uses it to pick one of four tiers, each with its own background
 * scale and icon position table. A second set of positions is used when a FlowerDictionary
 * instance exists, and in that case a dictionary button is placed for every tier except the
 * smallest. ButtonReleased closes all popups and moves the camera to the flower dictionary object.
 */
using UnityEngine;

public class FlowerBedPopUpHelper : MonoBehaviour {
	
	public exSprite[] m_Icons;

	public exSprite m_Bg;
	
	/// <summary>
	/// The index is the layout tier: 0 for up to 2 icons, 1 for 3 to 5, 2 for exactly 6, and 3 for
	/// 7 to 9.
	/// </summary>
	private Vector2[] m_BgScaleList = new[]{
				new Vector2(1f, 1f), // 1
				new Vector2(1.5f, 1.5f), // 2
				new Vector2(1.7f, 1.7f), // 3
		new Vector2(2, 2) // 4
		};

    [SerializeField]
    private GameObject m_DictionaryButton;
    /// <summary>
    /// The index follows the same tiers as the background scales; entry 0 is not reached, because
    /// the button is hidden at tier 0.
    /// </summary>
    private Vector3[] m_FlowerDictionaryPositionList = new []{
                new Vector3(0, 0, -1),
                new Vector3(-342, 80, -1),
                new Vector3(-413, 87, -1),
		        new Vector3(-510, 130, -1)
        };
	
	private Vector3[] m_IconPositionList1 = new []{
            new Vector3(-100, 200, -1),
                new Vector3(-225, 100, -1),
        };

    private Vector3[] m_IconPositionList2 = new[]{
            new Vector3(-152, 292, -1),
                new Vector3(-257, 247, -1),
                new Vector3(-357, 187, -1),
                new Vector3(-240, 330, -1),
                new Vector3(-360, 215, -1)
        };

    private Vector3[] m_IconPositionList3 = new[]{
            new Vector3(-155, 286, -1),
                new Vector3(-260, 241, -1),
                new Vector3(-360, 166, -1),
                new Vector3(-213, 389, -1),
                new Vector3(-318, 344, -1),
                new Vector3(-418, 269, -1)
        };

    private Vector3[] m_IconPositionList4 = new[]{
				new Vector3(-170, 315, -1),
                    new Vector3(-270, 240, -1),
                    new Vector3(-380, 170, -1),
                    new Vector3(-235, 405, -1),
                    new Vector3(-335, 345, -1),
                    new Vector3(-435, 270, -1),
                    new Vector3(-300, 495, -1),
                    new Vector3(-400, 450, -1),
                    new Vector3(-490, 370, -1),
			};

    /// <summary>
    /// Compared with m_IconPositionList2, the first three positions here are 33 units higher and
    /// the last two are the same.
    /// </summary>
    private Vector3[] m_IconPositionList2WithDictionary = new[]
    {
        new Vector3(-152, 325, -1),
        new Vector3(-257, 280, -1),
        new Vector3(-357, 220, -1),
        new Vector3(-240, 330, -1),
        new Vector3(-360, 215, -1)
    };

    /// <summary>
    /// Each position here is shifted 43 on x and 18 on y from m_IconPositionList3; for example,
    /// (-155, 286) becomes (-112, 304).
    /// </summary>
    private Vector3[] m_IconPositionList3WithDictionary = new[]
    {
        new Vector3(-112, 304, -1),
        new Vector3(-217, 259, -1),
        new Vector3(-317, 184, -1),
        new Vector3(-170, 407, -1),
        new Vector3(-275, 362, -1),
        new Vector3(-375, 287, -1),
    };

    public void SetUI()	{

		var enableCount = GetEnableCount();

		// Every icon is hidden first, so icons from an earlier, larger count do not stay visible.
		for(var i=0; i<m_Icons.Length;i++) {
			m_Icons[i].gameObject.SetActive(false);
		}

        m_Bg.gameObject.SetActive(true);

        int dictionaryindex = 0;
		// The tiers are chosen by comparing the count with array lengths: a count of 7 exceeds 6
		// and takes tier 3, a count of 6 exceeds 5 and takes tier 2, and a count of 3 exceeds 2
		// and takes tier 1.
		if(m_IconPositionList3.Length < enableCount) {
			m_Bg.scale = m_BgScaleList[3];
            dictionaryindex = 3;
			// The count must not be more than 9 entries in m_IconPositionList4 or than
			// m_Icons.Length.
			for(var i=0; i<enableCount; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1,1,1);
				// Only tiers 3 and 2 reset the exSprite scale; tiers 1 and 0 set only the
				// transform scale.
				m_Icons[i].scale = new Vector2(1,1);
				m_Icons[i].transform.localPosition = m_IconPositionList4[i];
				
			}


		}else if(m_IconPositionList2.Length < enableCount) {
			m_Bg.scale = m_BgScaleList[2];
            dictionaryindex = 2;
            for (var i=0; i<enableCount; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1,1,1);
				m_Icons[i].scale = new Vector2(1,1);
                if(FlowerDictionary.sInstance == null)
                {
                    m_Icons[i].transform.localPosition = m_IconPositionList3[i];
                }
                else
                {
                    m_Icons[i].transform.localPosition = m_IconPositionList3WithDictionary[i];
                }	
			}

		}else if(m_IconPositionList1.Length < enableCount) {
			m_Bg.scale = m_BgScaleList[1];
            dictionaryindex = 1;
            for (var i=0; i<enableCount; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1,1,1);
                if (FlowerDictionary.sInstance == null)
                {
				    m_Icons[i].transform.localPosition = m_IconPositionList2[i];
                }
                else
                {
                    m_Icons[i].transform.localPosition = m_IconPositionList2WithDictionary[i];
                }
			}
		}else {
			m_Bg.scale = m_BgScaleList[0];
            dictionaryindex = 0;
            for (var i = 0; i<enableCount; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1,1,1);
				m_Icons[i].transform.localPosition = m_IconPositionList1[i];
			}
		}

        // Tier 0 never shows the dictionary button, even when a FlowerDictionary instance exists.
        if(FlowerDictionary.sInstance != null && dictionaryindex != 0)
        {
            m_DictionaryButton.SetActive(true);
            m_DictionaryButton.transform.localPosition = m_FlowerDictionaryPositionList[dictionaryindex];
        }
        else
        {
            m_DictionaryButton.SetActive(false);
        }

        if (!TutorialController.IsTutorialEnd("LetsFlower"))
        {
            Tutorial_LetsFlower.HasTappedFlowerBed = true;
        }
	}

	int GetEnableCount() {
        // While the "LetsFlower" tutorial is not finished, exactly one icon is shown, whatever the
        // unlock state.
        if (!TutorialController.IsTutorialEnd("LetsFlower"))
        {
            return 1;
        }

        var itemParam = GameController.sInstance.m_ItemList;
		var unlockLevels = new System.Collections.Generic.List<int>();
		int count = 0;
		for(int i=0;i<itemParam.Param.Length;i++) {
			if(itemParam.Param[i].ShopType == ShopType.FLOWERSEED && FunctionController.I.IsFunctionUnlocked( itemParam.Param[i].FunctionType)) {
				unlockLevels.Add(itemParam.Param[i].UnLockLevel);
			}
		}

		// Each unlocked seed is counted separately, duplicates included; for example, unlock
		// levels [1, 5, 10] at player level 5 give a count of 2.
		for(int i=0;i<unlockLevels.Count;i++) {
			if(unlockLevels[i] <= PlayerController.GetLevel()) {
				count++;
			}
		}
		return count;

	}

    public void ButtonReleased(ButtonManager iButton)
    {
        var tr = GameController.GetFlowerDictionaryTransform(ItemList.FLORISTFLOWERBOOK.ToString());
        // If no dictionary transform is found, nothing happens and the popups stay open.
        if(tr != null)
        {
            UIController.AllPopUpClose();
            // The camera target is 2 units above the dictionary object's position.
            GameCamera.MoveAndSpeed(tr.transform.position + Vector3.up * 2, -1, 36.0f, null);
        }
    }
}
