/*
 * Shows only the child object for the current localisation language and hides the others, once, on
 * Awake.
 */
using UnityEngine;

public class LanguageSwitch : MonoBehaviour
{
	// 日本語ｵﾌﾞｼﾞｪｸﾄ
	[SerializeField] GameObject ObjectJP;
	// 英語ｵﾌﾞｼﾞｪｸﾄ
	[SerializeField] GameObject ObjectEN;
	// 中国ｵﾌﾞｼﾞｪｸﾄ
	[SerializeField] GameObject ObjectCN;
	// 韓国ｵﾌﾞｼﾞｪｸﾄ
	[SerializeField] GameObject ObjectKR;

	// 現在表示している言語オブジェクト
	[HideInInspector] GameObject CurrentLanguageObject;

	void Awake()
	{
		// 言語リストの作成
		GameObject[] aryLanguages = new GameObject[] { ObjectJP, ObjectEN, ObjectKR, ObjectCN };

		// The array order JP, EN, KR, CN maps this index to an object, so 2 shows ObjectKR and 3
		// shows ObjectCN. An index outside 0 to 3 hides all four.
		int iLangageIndex = (int)Property.LanguageIndex;

		// ローカライズ設定によって言語を切り替え処理
		for( int i = 0; i < aryLanguages.Length; ++i )
		{
			// Unassigned slots are skipped, which leaves CurrentLanguageObject null if the
			// selected one is missing.
			if (aryLanguages[i] == null)
				continue;

			aryLanguages[i].SetActive(i == iLangageIndex);

			if( i == iLangageIndex )
				CurrentLanguageObject = aryLanguages[i];
		}
	}
}
