using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Places one instance per prefab across scenes. The component object always destroys itself after
/// registering.
/// </summary>
public class PrefabSingleton : MonoBehaviour
{
    // 同じ Prefab から生成した GameObject を管理する Dictionary
    private static Dictionary<GameObject, GameObject> alreadyInstantiate = new Dictionary<GameObject, GameObject>();

    // Prefab
    [SerializeField]
    private GameObject prefab;


    private GameObject _Create()
    {
        GameObject go = Instantiate(this.prefab);
        // 生成した GameObject の名前から、"(Clone)" を取り除く
        go.name = go.name.Replace("(Clone)", string.Empty);
        return go;
    }

    void Awake()
    {
        // すでに alreadyInstantiate に Prefab に対応した
        // GameObject が登録されているか調べる
        GameObject go;
        // The dictionary is static and keyed by prefab asset, so every holder of the same prefab
        // shares one instance.
        if (!alreadyInstantiate.TryGetValue(this.prefab, out go))
        {
            // Key に一致する値が登録されていない場合は登録する
            alreadyInstantiate.Add(this.prefab, _Create());
        }
        else if (go == null)
        {
            // go が null の場合、GameObject が Destroy されていると考えられるので、新しくインスタンスを生成する
            alreadyInstantiate[this.prefab] = _Create();
        }
        // 自分は必要ないので削除する
        Destroy(gameObject);
    }
}
