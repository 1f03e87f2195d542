/*
 * Waits in one step until the player is level 10 or more and score event 8 has ended with its
 * report still enabled and the item still at LEVEL2. It then moves to a step that plays NAMEKO2
 * and nameko speech 2.
 */
using UnityEngine;

public class Tutorial_EventBreedNamekoEnding : TutorialBase2<Tutorial_EventBreedNamekoEnding>
{
    /// <summary>
    /// Same event id and reward item as Tutorial_EventBreedNameko.
    /// </summary>
    static private int m_EventType = 8;
    static private ItemList m_EventItem = ItemList.NAMEKOEVENTREWARD;
    public enum StateList
    {
        WAIT_ENABLE_EVENT1,     //enableになるまで待つ

        NAMEKOSPEECH2,   //ナメコしゃべる
    }

    public void WAIT_ENABLE_EVENT1() { SaveProgress(); }
    public void NAMEKOSPEECH2() { EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.NAMEKO2); Speech(SpeechCatType.NAMEKO, 2, 0f, true); }

    protected override void Update()
    {
        base.Update();
        
        if (Progress == (int)StateList.WAIT_ENABLE_EVENT1
        ) {
            if (10 <= PlayerController.sInstance.m_Level //エボリューション解放されていたら
             && !ScoreEventUtil.IsScoreEventEnable(m_EventType) //イベントが終了した
             && ScoreEventUtil.IsScoreEventReportEnable(m_EventType) //まだ開始報告を受けていない
             && EvolutionItemController.GetItemLevel(m_EventItem) == EvolutionItemController.Level.LEVEL2 //まだ成体
            ) 
            {
                NextTutorial();
            }
        }
    }   //Update
}
