/*
 * Attaches a FishHead component to a given object and links it to its Fish. It also adds a small
 * sphere collider offset below the object's origin and a gravity-free kinematic Rigidbody, so
 * contacts with the head are reported.
 */
using UnityEngine;

/// <summary>
/// Fishの頭にがっちゃんこするオブジェクトの動き
/// </summary>
public class FishHead : MonoBehaviour
{
    //-----------------------------------------------
    // Link
    public Fish fish;

    //-----------------------------------------------
    // Function

    /// <summary>
    /// 生成関数
    /// </summary>
    public static FishHead Create( Fish fish, GameObject attachObject )
    {
        // コンポーネント取得
        FishHead instance = attachObject.AddComponent<FishHead>();

        // 情報セット
        instance.fish = fish;

        // 被弾エリア
        SphereCollider col = attachObject.AddComponent<SphereCollider>();
        col.radius = 0.1f;
        col.center = new Vector3( 0, -0.15f, 0 );

        // 当たりを取る為の判定
        Rigidbody rb = attachObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
        // Kinematic means physics never moves the body, so the transform alone drives it.
        rb.isKinematic = true;

        return instance;
    }
}
