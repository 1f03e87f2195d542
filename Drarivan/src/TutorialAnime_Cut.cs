/*
 * Harvest tutorial demo. Awake caches each field's star particle, two crop objects and ground
 * texture. A reset shows the textures and stars again and stops and hides both crops. Action(i)
 * clears field i and spawns a wheat crop icon at its position under gripIcon.
 */
using UnityEngine;

public class TutorialAnime_Cut : TutorialAnimeBase
{
    [SerializeField]
    GameObject fields = null;

    GameObject[] particles;
    GameObject[] crops0;
    GameObject[] crops1;
    GameObject[] textures;

    [SerializeField]
    GameObject cropUiPrefab = null;

    [SerializeField]
    GameObject gripIcon = null;

    protected override void Awake()
    {
        base.Awake();

        // Fields are found by name as FIELD1 to FIELDn, counting from 1, so the children must
        // carry those names; index i maps to FIELD(i+1).
        int fieldCount = fields.transform.childCount;
        particles = new GameObject[fieldCount];
        crops0 = new GameObject[fieldCount];
        crops1 = new GameObject[fieldCount];
        textures = new GameObject[fieldCount];

        for (int i = 0; i < fieldCount; i++)
        {
            Transform run = fields.transform.FindChild("FIELD" + (i + 1));
            particles[i] = run.FindChild("HarvestStar").gameObject;
            crops0[i] = run.FindChild("Harvest/Crop_0").gameObject;
            crops1[i] = run.FindChild("Harvest/Crop_1").gameObject;
            textures[i] = run.FindChild("Texture").gameObject;
        }
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();

        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].SetActive(true);

            crops0[i].GetComponent<Animation>().Stop();
            crops0[i].SetActive(false);
            crops1[i].GetComponent<Animation>().Stop();
            crops1[i].SetActive(false);

            particles[i].SetActive(true);
        }
    }

    /// <summary>
    /// Hides field i's texture and star and plays the harvesting sound.
    /// </summary>
    void Action(int i)
    {
        textures[i].SetActive(false);
        particles[i].SetActive(false);

        SoundManager.GetInstance().Play(SoundManager.SE.PatchHarvesting);

        // アイコン生成
        var icon = Instantiate(cropUiPrefab);
        // Scale and world position are set after parenting. Local z is then forced to -1 so the
        // icon sits in front within gripIcon's space.
        icon.transform.parent = gripIcon.transform;
        icon.transform.localScale = 1.4f * Vector3.one;
        icon.transform.position = textures[i].transform.position;
        icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y, -1f);
        icon.GetComponent<UICropAnimation>().SetCropItemSprite(ItemList.WHEAT, Vector2.zero, true);
    }
}
