/*
 * Tutorial animation for decoration parts. Each PutAwayDecopartsN call spawns a get-item animation
 * at that part's position. Each ShowTextN call writes a localised comment into a sibling text
 * object named "CommentText".
 */
using UnityEngine;

public class TutorialAnime_PAM2 : TutorialAnimeBase {

	[SerializeField] private Transform  m_Decoparts1;
	[SerializeField] private Transform  m_Decoparts2;
	[SerializeField] private Transform  m_Decoparts3;
	[SerializeField] private	UIGetItemAnimation	m_UIGetItemPrefab = null;
	[SerializeField] private Transform  m_UIGetItemTarget;
	/// <summary>
	/// All three slots show the same item, and this class never changes them.
	/// </summary>
	ItemList m_Decoparts1Item = ItemList.TRAMPOLINE;
	ItemList m_Decoparts2Item = ItemList.TRAMPOLINE;
	ItemList m_Decoparts3Item = ItemList.TRAMPOLINE;
	
	protected override	void	Awake()
	{
		base.Awake();
	}
	protected override	void	ResetAnimation()
	{
		base.ResetAnimation();
	}

	public	void	PutAwayDecoparts1()
	{
		PutAway(m_Decoparts1,m_Decoparts1Item);
	}
	
	public	void	PutAwayDecoparts2()
	{
		PutAway(m_Decoparts2,m_Decoparts2Item);
	}
	
	public	void	PutAwayDecoparts3()
	{
		PutAway(m_Decoparts3,m_Decoparts3Item);
	}

	/// <summary>
	/// テキスト表示１（矢印の位置にコイン率上昇と表示）
	/// </summary>
	public void ShowText1()
	{
		// FindChild searches only the direct children of this object's parent, so CommentText must
		// be a sibling. If it or its TextMeshHelper is missing, the call does nothing.
		Transform trans = this.transform.parent.FindChild("CommentText");
		if( trans != null )
		{
			TextMeshHelper text = trans.GetComponent<TextMeshHelper>();
			if( text != null )
			{
				text.SetText(GameString.GetString ("PAMTUTORIALCOMMENT2"));
			}
		}
	}

	/// <summary>
	/// テキスト表示２（矢印の位置にPAMヒットアップ確率が上昇と表示）
	/// </summary>
	public void ShowText2()
	{
		Transform trans = this.transform.parent.FindChild("CommentText");
		if( trans != null )
		{
			TextMeshHelper text = trans.GetComponent<TextMeshHelper>();
			if( text != null )
			{
				text.SetText(GameString.GetString ("PAMTUTORIALCOMMENT3"));
			}
		}
	}

	/// <summary>
	/// テキスト表示３（矢印の位置にPAMボール確率が上昇と表示）
	/// </summary>
	public void ShowText3()
	{
		Transform trans = this.transform.parent.FindChild("CommentText");
		if( trans != null )
		{
			TextMeshHelper text = trans.GetComponent<TextMeshHelper>();
			if( text != null )
			{
				text.SetText(GameString.GetString ("PAMTUTORIALCOMMENT4"));
			}
		}
	}

	/// <summary>
	/// The new animation is parented under m_UIGetItemTarget and then placed at the part's world
	/// position. It therefore starts where the part sits, whatever the parent's transform.
	/// </summary>
	private	void	PutAway(Transform targetTransform,ItemList targetItem)
	{
		//かたずける　アニメーションを起動
		UIGetItemAnimation uigetItemAnimation = UIGetItemAnimation.Instantiate (this.m_UIGetItemPrefab);
		uigetItemAnimation.transform.parent = this.m_UIGetItemTarget;
		uigetItemAnimation.transform.position = targetTransform.position;
		if( uigetItemAnimation != null )
		{
			uigetItemAnimation.SetItemSprite(targetItem,UIGetItemAnimation.TARGET_TYPE.NONE);	
		}
	}
}
