using UnityEngine;

/// <summary>
/// 島2 土地拡張チュートリアル: waits for the first tap on an extend area, then for that area to be
/// extended.
/// </summary>
public class Tutorial_Island2Start5 : TutorialBase2<Tutorial_Island2Start5>
{
	public enum StateList
	{
		SPEECH65,
		WAIT_TAP_EXTEND_AREA,
		SPEECH66,
		WAIT_EXTENDED,
		SPEECH68,
	}

	/// <summary>
	/// The last extend area tapped (or finished); -1 until one is.
	/// </summary>
	private static int TappedAreaId = -1;

	public void SPEECH65()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 65);
	}

	public void WAIT_TAP_EXTEND_AREA()
	{
		SaveProgress();
	}

	public void SPEECH66()
	{
		Speech(SpeechCatType.RED_EPRON_CAT, 66);
	}

	public void WAIT_EXTENDED()
	{
	}

	public void SPEECH68()
	{
		SaveProgress();
		Speech(SpeechCatType.RED_EPRON_CAT, 68);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == (int)StateList.WAIT_TAP_EXTEND_AREA && TappedAreaId >= 0)
		{
			NextTutorial();
		}
		else if (Progress == (int)StateList.WAIT_EXTENDED && (TappedAreaId < 0 || ExtendAreaManager.GetInstance().IsExtended(TappedAreaId)))
		{
			NextTutorial();
		}
	}

	public override bool IsAbort()
	{
		// 既に拡張していれば不要
		return Progress <= (int)StateList.WAIT_TAP_EXTEND_AREA && ExtendAreaManager.GetInstance().ExtendedCount() > 0;
	}

	public static void OnTapExtendArea(int id)
	{
		TappedAreaId = id;
	}
}
