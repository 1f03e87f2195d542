/*
 * A floating label that rises from a given point, fades and then destroys itself. SetParam sets
 * the text, the colour and which single icon is shown, and fixes the start and end positions.
 * Update then moves the label between them over about three seconds.
 */
using System;
using UnityEngine;

public class FieldText : MonoBehaviour
{
	public enum IconType
	{
		LOCK = 1,
		COIN,
		RUBY
	}

	[SerializeField]
	private TextMeshHelper m_Text;

	[SerializeField]
	private exSprite m_LockIcon;

	[SerializeField]
	private exSprite m_CoinIcon;

	[SerializeField]
	private exSprite m_RubyIcon;

	[SerializeField]
	private Vector3 m_Offset = new Vector3(0f, 1f, 0f);

	private float m_DeltaTime;

	private FieldText.IconType m_IconType;

	private Vector3 m_FirstPos = new Vector3(0f, 0f, -40f);

	private Vector3 m_LastPos = new Vector3(0f, 3f, -40f);

	private void Start()
	{
		// The sound depends on m_IconType, so SetParam has to run before Start, that is, before
		// the label's first frame.
		if (this.m_IconType == FieldText.IconType.LOCK)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding, -1);
		}
	}

	private void Update()
	{
		this.Animate();
	}

	public void SetParam(string text, Color color, FieldText.IconType iconType, Vector3 pos)
	{
		this.SetParam(text, color, (int)iconType, pos);
	}

	public void SetParam(string text, Color color, int iconType, Vector3 pos)
	{
		this.m_Text.Color = color;
		this.m_Text.SetText(text);
		// An iconType outside 1 to 3 shows no icon.
		this.m_LockIcon.gameObject.SetActive(iconType == (int)FieldText.IconType.LOCK);
		this.m_CoinIcon.gameObject.SetActive(iconType == (int)FieldText.IconType.COIN);
		this.m_RubyIcon.gameObject.SetActive(iconType == (int)FieldText.IconType.RUBY);
		this.m_IconType = (FieldText.IconType)iconType;
		this.m_FirstPos = pos + new Vector3(0f, 0f, -100f);
		// The rise height scales with the object's x scale; a scale of 2 gives a rise of 6 units.
		this.m_LastPos = new Vector3(this.m_FirstPos.x, this.m_FirstPos.y + 3f * base.transform.localScale.x, this.m_FirstPos.z);
		// Coin and ruby labels are shifted by m_Offset at both ends; lock labels keep their
		// positions.
		if (this.m_IconType == FieldText.IconType.COIN || this.m_IconType == FieldText.IconType.RUBY)
		{
			this.m_FirstPos += this.m_Offset;
			this.m_LastPos += this.m_Offset;
		}
		base.transform.position = this.m_FirstPos;
	}

	private void Animate()
	{
		// Grows by one third per second, so the label moves for about three seconds. Fading starts
		// at 0.7 (2.1 s), alpha reaches 0 at 0.9 (2.7 s), and the object is destroyed once the
		// value passes 1.
		this.m_DeltaTime += Time.deltaTime / 3f;
		base.transform.position = Vector3.Lerp(this.m_FirstPos, this.m_LastPos, this.m_DeltaTime);
		if (this.m_DeltaTime > 0.7f)
		{
			float alpha = 1f - (this.m_DeltaTime - 0.7f) / 0.2f;
			this.m_Text.SetAlpha(alpha);
			this.m_LockIcon.color = new Color(1f, 1f, 1f, alpha);
			this.m_CoinIcon.color = new Color(1f, 1f, 1f, alpha);
			this.m_RubyIcon.color = new Color(1f, 1f, 1f, alpha);
		}
		if (this.m_DeltaTime > 1f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
