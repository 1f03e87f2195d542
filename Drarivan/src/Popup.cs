/*
 * Shows a UI popup pinned to a point in the game world. OpenByWorldPosition stores that point and
 * can move the game camera to it plus cameraMoveOffset. It then activates the popup and plays
 * OpenPopUp. Update projects the point through the game camera into screen space and back out
 * through the UI camera every frame, so the popup follows camera movement. Each popup registers
 * itself with UIController in Awake.
 */
using UnityEngine;

/// <summary>
/// ポップアップ
/// </summary>
public class Popup : MonoBehaviour
{
    /// <summary>
    /// カメラの移動先のオフセット位置
    /// </summary>
    [SerializeField] private Vector2 cameraMoveOffset;

    // ワールド座標
    private Vector3 m_WorldPosition;

    // アニメーションコンポーネント
    private Animation m_Animation;

    /// <summary>
    /// 開く(ワールド座標)
    /// </summary>
    /// <param name="worldPosition">ワールド座標</param>
    /// <param name="isMoveEnable">移動可能か</param>
    public virtual void OpenByWorldPosition(Vector3 worldPosition, bool isMoveEnable)
    {
        // 即時カメラを移動する必要のあるポップアップならばカメラ移動を開始する
        if (isMoveEnable)
        {
            GameCamera.MoveHighSpeed((Vector2)worldPosition + this.cameraMoveOffset, -1.0f);
        }

        this.m_WorldPosition = worldPosition;
        base.gameObject.SetActive(true);

        if( null == this.m_Animation )
        {
            this.m_Animation = this.gameObject.GetComponent<Animation>();
        }
        this.m_Animation.Play("OpenPopUp");
        this._UpdatePosition();
    }

    /// <summary>
    /// ワールド座標から位置を更新
    /// </summary>
    private void _UpdatePosition()
    {
        Vector3 screenPosition = GameCamera.Get().WorldToScreenPoint(this.m_WorldPosition);
        Vector3 worldPosition = UICamera.Get().ScreenToWorldPoint(screenPosition);
        // Only x and y are taken from the projection; the popup keeps its own z.
        base.gameObject.transform.position = 
            new Vector3(worldPosition.x, worldPosition.y, this.transform.position.z);
    }

    void Update()
    {
        this._UpdatePosition();
    }

    public bool IsOpened()
    {
        return base.gameObject.activeSelf;
    }

    public virtual void Close()
    {
        base.gameObject.SetActive(false);
    }

	protected virtual void Awake() {
		UIController.sInstance.RegisterPopup(this);
	}
}
