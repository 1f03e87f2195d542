/*
 * Lets one character at a time paint on a canvas decoration, and fades the result out when the
 * decoration moves. IsUsable hands out the first entry point in range only while nothing is in
 * use, records it in the bit field used, and passes the paint points, count and duration to the
 * canvas state. Paint reveals individual pictures. Finish and OnDecopartsMoving clear the bit, and
 * the latter also starts a fade that ends by disabling every picture sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Canvas : DecopartsManager
{
    #region SerializeField

    /// <summary>
    /// エントリ座標郡
    /// </summary>
    [SerializeField] private Vector3[] entryPoints;

	/// <summary>
	/// アクションポイント座標郡
	/// </summary>
	[SerializeField] private Vector3[] m_PaintPoints;
	[SerializeField] private exSprite[] m_PictureSprites;
	/// <summary>
	/// One per picture sprite, filled in Awake in the same order. Its default colour is always
	/// written together with the sprite colour so both stay equal.
	/// </summary>
	private NonColorChange[] m_PicturesColor;

	/// <summary>
	/// キャラを描く数
	/// </summary>
	[SerializeField] private int paintCount;

	/// <summary>
	/// キャラが描く時間
	/// </summary>
	[SerializeField] private float paintTime;
    /// <summary>
    /// キャラがキャンバスを見つめている時間
    /// </summary>
    [SerializeField] private float appreciationTime;
    [SerializeField] private float eraseTime = 1.0f;
    [SerializeField] private float limitTime = 10.0f;
    #endregion

    #region メンバ変数

    /// <summary>
    /// Bit field of claimed entry points. Any set bit makes the whole canvas busy.
    /// </summary>
    private int used;

    #endregion

    public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != (0);
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
    public override bool IsBusyByEntryPoint(int i)
    {
		// Entry points are not tracked separately, so one user blocks all of them.
		return IsAllBusy();
	}

    protected override void Awake()
	{
		base.Awake();

		used = 0;
		m_PicturesColor = new NonColorChange[m_PictureSprites.Length];
		for (int i = 0; i < m_PictureSprites.Length; i++)
		{
			m_PicturesColor[i] = m_PictureSprites[i].gameObject.GetComponent<NonColorChange>();
		}
	}

	public void Finish(int useFlag)
	{
		// Clears only the given bits and leaves the pictures visible.
		used &= (~useFlag);
	}

    public void OnDecopartsMoving(int useFlag)
    {
        used &= (~useFlag);
        ErasePicture();
    }

    public void ErasePicture()
    {
        StartCoroutine(_ErasePicture());
    }

    private IEnumerator _ErasePicture()
    {
        var fromColors = new Color[m_PictureSprites.Length];
        for (int i = 0; i < m_PictureSprites.Length; i++)
        {
            fromColors[i] = m_PictureSprites[i].color;
        }
        var toColor = new Color(1f, 1f, 1f, 0f);
        var now = 0.0f;
        var limit = eraseTime;
        // Fades over eraseTime from each sprite's colour at the start to transparent white. With
        // eraseTime 1 and now 0.25, alpha is 75% of its starting value. Color.Lerp clamps the
        // ratio, so a last frame past the limit stays fully transparent.
        while (now < limit)
        {
            now += Time.deltaTime;
            for (int i = 0; i < m_PictureSprites.Length; i++)
            {
                var nowColor = Color.Lerp(fromColors[i], toColor, now / limit);
                m_PictureSprites[i].color = nowColor;
                m_PicturesColor[i].m_DefaultColor = nowColor;
            }
            yield return null;
        }
        // Disabling the sprites makes IsPainted report false afterwards.
        for (int i = 0; i < m_PictureSprites.Length; i++)
        {
            m_PictureSprites[i].enabled = false;
        }
        yield return null;
    }

    /// <summary>
    /// キャラが利用可能かどうか調べる
    /// </summary>
    /// <param name="chara">調べるキャラ</param>
    /// <returns>利用可能だった時、返す値</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Any claimed entry point blocks every other one.
		if (used != 0)
		{
			return null;
		}
		
		Vector3 charaPos    = chara.transform.localPosition;
		Vector3 localPos    = transform.localPosition;		// 自オブジェクトから見た位置に直す
		Vector3 deleteLocal = charaPos - localPos;

		for (int i = 0; i < entryPoints.Length; i ++) 
		{
			Vector3 entryLocalPos      = RevisionTurn(entryPoints[i]);
			Vector3 deleteLocalToEntry = entryLocalPos - deleteLocal;
			float   sqrDistance        = deleteLocalToEntry.sqrMagnitude;
			int     flag               = (1 << i);

			if ((flag & used) != 0 ) continue;

			// 距離チェック
			if (sqrDistance > ENTRY_DISTANCE_LIMIT_SQR) continue;

			used |= flag;

			var param               = new RoutineParam();
			// Because used was 0 above, the whole mask here holds only the new bit.
			param.useFlag           = used;
			param.isPaintMode       = true;
			param.entryPoint        = entryLocalPos;
			Vector3[] worldActionPoints = new Vector3[m_PaintPoints.Length];
			for (int j = 0; j < m_PaintPoints.Length; j++)
			{
				// Paint points are mirrored the same way as the entry point.
				worldActionPoints[j] = RevisionTurn(m_PaintPoints[j]);
			}
			param.actionPoints      = worldActionPoints;
			param.paintCount = paintCount;
			param.actionTime = paintTime;
			return CreateParam(CharacterState.Decoparts_Canvas, param);
		}

		return null;
	}

	public bool IsPainted()
	{
		foreach (var picture in m_PictureSprites)
		{
			if(picture.enabled) return true;
		}
		return false;
	}

	public void Paint(int pictureIndex, float percent)
	{
		// percent becomes the alpha directly: 0.5 gives half-transparent white.
		m_PictureSprites[pictureIndex].enabled = true;
		m_PictureSprites[pictureIndex].color = new Color(1f, 1f, 1f, percent);
		m_PicturesColor[pictureIndex].m_DefaultColor = new Color(1f, 1f, 1f, percent);
	}

	public class RoutineParam
	{
		public int useFlag;
		public bool isPaintMode;
		public Vector3 entryPoint;
		public Vector3[] actionPoints;
		public int paintCount;
		public float actionTime;
	}
}
