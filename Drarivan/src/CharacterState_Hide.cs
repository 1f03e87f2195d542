/*
 * Keeps a character hidden while its setup and accessory loading finish, then holds it waiting.
 * The constructor and the first Update both call CurrentVisible(false, false). Routine polls once
 * per frame in stages: it waits for SetupRoutine to return true, for the accessory load to
 * complete or fail, and for the facility resume to finish. It then sets m_CompleteFlag. Nothing in
 * the class clears that flag, so the last loop calls WaitResume every frame and reports a failed
 * load each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Hide : CharacterStateBase
{
    /// <summary>
    /// Written through the out parameter of IsLoadComplete.
    /// </summary>
    private bool m_CompleteFlag;
    private bool m_FailedFlag;
    /// <summary>
    /// Ensures the hide in Update runs only on its first call.
    /// </summary>
    private bool m_FirstFlag;

    // コンストラクタ
    public CharacterState_Hide(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.Hide, CharacterStateType.Work)
    {
        m_CompleteFlag = false;
        m_FirstFlag = false;
        m_FailedFlag = false;

        // A null chara skips this step, but Update later uses character without a check.
        if(chara != null)
        {
            chara.ResumeCatController();

            chara.CurrentVisible(false, false);
        }
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        bool loadFlag = false;

        while (true)
        {
            yield return null;

            // With no accessory manager, the outer loop just yields and checks again each frame.
            if (character.m_AccessoryManager != null)
            {
                while (true)
                {
                    if (character.SetupRoutine())
                    {
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }

                while (true)
                {
                    // A failure also ends this wait, so a broken load does not stall the later
                    // stages.
                    if (character.m_AccessoryManager.IsLoadComplete(out m_FailedFlag))
                    {
                        break;
                    }
                    else
                    {
                        if (m_FailedFlag)
                        {
                            break;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }

                while (true)
                {
                    // false means there is nothing to resume, so it moves on; true waits until
                    // loadFlag is set.
                    if (character.IsResumeFacility(out loadFlag))
                    {
                        if (loadFlag)
                        {
                            break;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                m_CompleteFlag = true;

                yield return null;

                while (true)
                {
                    if (m_CompleteFlag)
                    {
                        if (m_FailedFlag)
                        {
                            character.SetLoadFailed();
                        }

                        character.WaitResume();

                        yield return null;
                    }
                    else
                    {
                        break;
                    }
                }

            }
        }
    }

    public override void Update()
    {
        if (m_FirstFlag == false)
        {
            character.CurrentVisible(false, false);
            m_FirstFlag = true;
        }
    }
}
