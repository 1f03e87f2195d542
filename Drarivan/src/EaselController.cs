/*
 * Shows the selected puzzle picture on an easel. When enabled it reads the selected puzzle from
 * save data and shows that sprite. The picture is hidden when any level of the save data is null
 * or no puzzle is selected. SetPicture can also be called directly, and CheckNewPiece passes the
 * request on to the parent Easel.
 */
using UnityEngine;

public class EaselController : MonoBehaviour
{

    [SerializeField]
    private Easel m_parent;

    [SerializeField]
    private ItemIconSprite m_picture;
    private ItemList m_curPictureID = ItemList.NONE;

    private void OnEnable()
    {
        SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
        // Each level is checked for null so that a missing save or puzzle section hides the
        // picture instead of throwing.
        if (saveData != null && saveData.m_commonData != null && saveData.m_commonData.puzzleData != null)
        {
            ItemList selectedId = (ItemList)saveData.m_commonData.puzzleData.selectedPuzzle;
            if (selectedId != ItemList.NONE)
            {
                SetPicture(selectedId);
            }
            else
            {
                m_picture.gameObject.SetActive(false);
            }
        }
        else
        {
            m_picture.gameObject.SetActive(false);
        }
    }
    public void SetPicture(ItemList _item)
    {
        m_picture.gameObject.SetActive(true);
        m_curPictureID = _item;
        m_picture.SetSprite(_item);
    }

    public void CheckNewPiece()
    {
        m_parent.CheckNewPuzzlePiece();
    }

}
