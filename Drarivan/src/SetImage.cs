/*
 * Applies the serialized sprite name to this object's exSprite at Start, after Awake has fetched
 * the sprite. A call with an empty name, or with no sprite, does nothing.
 */
using UnityEngine;

public class SetImage : MonoBehaviour
{
    exSprite sprite;

    [SerializeField]
    string NAME = string.Empty;



    // Use this for initialization
    void Awake()
    {
        sprite = GetComponent<exSprite>();
    }

    void Start()
    {
        SetImageByName(NAME);

    }

    public void SetImageByName(string name)
    {
        if(name != string.Empty && sprite != null )
        {
		    SpriteUtility.SetSpriteFromName(sprite, name, ItemMaterialType.Default);
        }
    }

}
