/*
 * Publishes this object's Camera through the static Get after Awake, and clears it on destroy.
 */
using UnityEngine;


/// <summary>
/// スタジオの UICameraPrefab プロパティに生成したＵＩカメラを設定しておく
/// </summary>
public class UICamera : MonoBehaviour
{
	private static Camera this_;
	public static Camera Get()
	{
		return this_;
	}
	public void Awake()
	{
		this_ = GetComponent<Camera>();
	}
	private void OnDestroy()
	{
		this_ = null;
	}
}
