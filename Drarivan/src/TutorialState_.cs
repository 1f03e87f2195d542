using UnityEngine;

/// <summary>
/// NOT_OPEN is 0, so a fresh value reads as not started.
/// </summary>
public enum TutorialState_
{
	NOT_OPEN,		//未開始
	PROGRESSED,		//進行中
	COMPLETED,		//完了
}
