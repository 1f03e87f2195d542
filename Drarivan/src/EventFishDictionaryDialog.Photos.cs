/*
 * Builds the event dictionary's photo grid in a coroutine. It takes shop fish that have fish
 * parameters, sorts them by Id, sizes the scroll range to the number of rows, and then gives each
 * fish a photo. A photo is reused from the cache when one with the fish's name exists; otherwise a
 * new one is made at its grid cell. SetPhoto then fills each photo from that fish's event record:
 * the sprite material and tint, the number, the New mark, three achievement marks and the border
 * colour.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public partial class EventFishDictionaryDialog
{
    /// <summary>
    /// イベント図鑑のフォト一覧: one photo per fish in number order, five a row. Photos are kept by fish name and
    /// refreshed from the event records on each open.
    /// </summary>
    IEnumerator CreateDictionary()
    {
        float[] xList = { -420, -190, 40, 270, 500 };
        float yInterval = -320;
        Vector3 baseLine = new Vector3(0, -30, 0);
        var fishList = GameController.GetItemsByShopType(ShopType.FISH)
            .Select(c => FishingController.GetFishParam(c.ObjectName)).Where(c => c != null).OrderBy(c => c.Id).ToList();
        // Rows are ceil(count / 5). For example, 12 fish make 3 rows, giving -(3 * -320) + -30 =
        // 930.
        SetLimit(-(Mathf.CeilToInt(fishList.Count / 5f) * yInterval) + baseLine.y);
        yield return null;

        for (int seq = 0; seq < fishList.Count; seq++)
        {
            var fish = fishList[seq];
            // A reused photo is not moved again, so it keeps the cell it got when it was first
            // created.
            GameObject photoObj = m_ChachedPhotoList.FirstOrDefault(c => c.name == fish.Name.ToString());
            if (photoObj == null)
            {
                photoObj = GameObject.Instantiate(m_PhotoObject);
                photoObj.name = fish.Name.ToString();
                photoObj.transform.parent = m_ScrollObj.transform;
                // Column is seq % 5 and row is seq / 5. For seq 7 this gives x 40 and y -320, then
                // baseLine shifts it to (40, -350, -1).
                photoObj.transform.localPosition = new Vector3(xList[seq % 5], (seq / 5) * yInterval, -1) + baseLine;
                photoObj.transform.localScale = Vector3.one;
                m_ChachedPhotoList.Add(photoObj);
            }
            SetPhoto(photoObj.transform.FindChild("Photo"), fish, EventFishDictionaryController.I.GetFishRecord(fish.Name));
        }
        yield return null;
    }

    /// <summary>
    /// Uncaught fish show a dark silhouette; all three achievements turn the photo gold.
    /// </summary>
    void SetPhoto(Transform photo, FishListParam.InnerClass fish, FishingModel.FishRecord record)
    {
        var fishSprite = photo.FindChild("FishSprite").GetComponent<exSprite>();
        fishSprite.CancelLoad();
        // Having no record selects the SimpleColor material, and the next line tints it dark grey.
        SpriteUtility.SetItemSprite3(fishSprite, fish.Name, (record != null) ? ItemMaterialType.Default : ItemMaterialType.SimpleColor);
        fishSprite.color = (record != null) ? Color.white : new Color(0.24f, 0.24f, 0.24f);
        fishSprite.scale = GetFishSize(fish.Name);
        fishSprite.LoadDynamicSprite();
        // The Id is zero-padded to three digits, so 7 becomes "007".
        photo.FindChild("NumberText").GetComponent<TextMeshHelper>().SetText(string.Format("{0:D3}", fish.Id));
        photo.FindChild("New").gameObject.SetActive(IsNew(record));
        // With no record the three states are all zero, so every mark is off and the border stays
        // normal.
        int[] states = (record != null) ? new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state } : new int[3];
        for (int i = 0; i < states.Length; i++)
        {
            SetAchieveView(photo.FindChild("Achieve_" + (i + 1)), states[i] > 0);
        }
        photo.GetComponent<exSpriteBorder>().color = states.All(s => s > 0) ? PHOTO_BG_COMPLEATE : PHOTO_BG_NORMAL;
    }
}
