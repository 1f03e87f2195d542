/*
 * Runs a command script for a character on a decoration part, one block of commands at a time.
 * DecopartsRoutine copies the script's commands into m_localCommand. GetNextCommandCount then
 * counts forward from m_rno to the next blocking command, as judged by IsBlock. ExecuteCommand
 * sends each command in that block to its CMD_ method, and m_rno then moves past the block. A WAIT
 * at the end of a block delays the next block, and callbacks on the CharaScript parameter supply
 * positions, event checks, extra commands and the moving and finishing notifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スクリプトの実行
/// </summary>
public class CharacterState_Decoparts_Script : CharacterState_DecopartsBase
{
    /// <summary>
    /// Script parameter stored when DecopartsRoutine starts; OnFinished and OnDecopartsMoving read
    /// its callbacks and userData.
    /// </summary>
    CharaScript m_parameter;
    /// <summary>
    /// Read position in m_localCommand: the index of the first command of the next block.
    /// </summary>
    int m_rno;
    int m_ctr;

    /// <summary>スクリプトのコマンドリスト（ローカルコピー）</summary>
    List<CharaScriptData.Data> m_localCommand = new List<CharaScriptData.Data>();

    /// <summary>
    /// param and resume are not used here; the script arrives later as the param of
    /// DecopartsRoutine.
    /// </summary>
    public CharacterState_Decoparts_Script(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Script)
    {

    }

    public override void OnFinished()
    {
        base.OnFinished();

        // The finish callback runs after the base class has finished, and only if a script was
        // ever started.
        if (m_parameter != null && m_parameter.onFinish != null)
        {
            m_parameter.onFinish(m_parameter.userData);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // quit action along with the setting aspect.
        if (decoparts != null)
        {
            // Resets the scale and rotation of the decoration part before the moving callback is
            // told.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

            if (m_parameter.onMoving != null)
            {
                m_parameter.onMoving(m_parameter.userData);
            }
        }

        // The base moving routine is started only after the reset and the onMoving notification
        // above.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

        yield return null;

        // goodbye! shop-keeper~
    }

    protected override IEnumerator DecopartsRoutine(object param, bool resumed)
    {
        var p = (CharaScript)param;
        m_parameter = p; 
        // Works on a copy, so commands appended by ADD_COMMAND never change the script's own
        // cmdList.
        m_localCommand.Clear();
        m_localCommand.AddRange(m_parameter.cmdList.data);

        //三問コマンド実行
        for (; ; )
        {
            // 次のブロックまで読み出す
            int cnt = GetNextCommandCount(p);
            // A count of zero means m_rno has reached the end of the list, which may have grown
            // through ADD_COMMAND, so the script ends.
            if (cnt <= 0)
            {
                // もう実行するコマンドが無い
                break;
            }

            // 読み出したコマンドで終了したらブロックする
            var endCmd = m_localCommand[m_rno + cnt - 1];
            bool isWaitCommand = false;
            float waitTimer = 0.0f;
            // Example: with the commands MOVE, ANIME, WAIT(1,2), JUMP, NEXT, the first block has
            // cnt 3 and ends on WAIT, so the timer is a random value from 1 to 2 seconds. The next
            // block starts at m_rno 3, has cnt 2 and ends on NEXT, so only JUMP is executed.
            if (endCmd.actionType == CharaScript.Type.NEXT || endCmd.actionType == CharaScript.Type.END || (m_rno + cnt) >= m_localCommand.Count)
            {
                // 次に進むコマンド
                isWaitCommand = true;
            }
            else if (endCmd.actionType == CharaScript.Type.WAIT)
            {
                // 待ち時間コマンド
                if (endCmd.fParam.Length > 1)
                {
                    // ランダムで指定された時間を待つ
                    waitTimer = Random.Range(endCmd.fParam[0], endCmd.fParam[1]);
                }
                else
                {
                    // 固定で指定された時間を待つ
                    waitTimer = endCmd.fParam[0];
                }
            }

            // 読み出したコマンドを実行する
            int executeCount = cnt - (isWaitCommand ? 1 : 0);
            List<IEnumerator> waitCommand = new List<IEnumerator>();
            for (int i = 0; i < executeCount; ++i)
            {
                // コマンドの実行.
                var data = m_localCommand[m_rno + i];
                // WAIT commands are skipped here because their delay has already been moved into
                // waitTimer.
                if (data.actionType != CharaScript.Type.WAIT)
                {
                    // ブロッキングコマンドで最後のやつは待つ
                    bool isWait = isWaitCommand && i == executeCount - 1;
                    RunAsyncAndBlockedResume(ExecuteCommand(data, isWait), null);
                }
            }

            if (waitCommand.Count > 0)
            {
                // 完了待ち
                bool isEnd = false;
                while (isEnd == false)
                {
                    isEnd = true;
                    foreach (var cmd in waitCommand)
                    {
                        if (!cmd.MoveNext())
                        {
                            isEnd = false;
                        }
                    }
                    yield return null;
                }
            }
            else
            {
                // 1フレーム待機
                yield return null;
            }

            // 指定された時間待つ
            while (waitTimer > 0.0f)
            {
                // The wait is counted down by frame time, so a block ending in WAIT takes at least
                // the requested seconds plus the one frame yielded above.
                waitTimer -= Time.deltaTime;
                yield return null;
            }

            // スクリプトの実行位置をやって処理分進める
            m_rno = m_rno + cnt;
        }

        yield return null;
    }

    /// <summary>
    /// コマンド実行するデータ数の取得
    /// </summary>
    int GetNextCommandCount(CharaScript p)
    {
        int cnt = 0;
        // Returning 0 when m_rno is at or past the end is what stops the loop in DecopartsRoutine.
        if (m_localCommand.Count <= m_rno)
        {
            return 0;
        }

        // The blocking command is counted, so cnt covers the whole block including its terminator.
        // If no blocker remains, cnt runs to the end of the list.
        for (int i = m_rno; i < m_localCommand.Count; ++i)
        {
            cnt++;
            if (IsBlock(m_localCommand[i].actionType))
            {
                break;
            }
        }

        return cnt;
    }

    /// <summary>
    /// 処理をブロッキングするかを判定する
    /// </summary>
    bool IsBlock(CharaScript.Type _type)
    {
        // WAIT_RANDOM_ANIME ends a block, but unlike NEXT, END and WAIT it does not set a delay or
        // skip execution, so it is executed like an ordinary command.
        return _type == CharaScript.Type.NEXT || _type == CharaScript.Type.END || _type == CharaScript.Type.WAIT || _type == CharaScript.Type.WAIT_RANDOM_ANIME;
    }

    /// <summary>
    /// 指定されたコマンドを実行する
    /// </summary>
    IEnumerator ExecuteCommand(CharaScriptData.Data _data, bool isWait)
    {
        // A WAIT command or an unknown type ends the routine without yielding. Every handled type
        // yields one frame after its command has been issued.
        switch (_data.actionType)
        {
            case CharaScript.Type.WAIT:
                // wait
                yield break;
            case CharaScript.Type.MOVE:
                CMD_Move(_data);
                break;
            case CharaScript.Type.UPDATE_POS:
                RunAsyncAndBlockedResume(CMD_UpdatePos(_data), null);
                break;
            case CharaScript.Type.JUMP:
                CMD_Jump(_data);
                break;
            case CharaScript.Type.RETURN:
                CMD_Return(_data);
                break;
            case CharaScript.Type.ANIME:
                CMD_Anime(_data);
                break;
            case CharaScript.Type.LOOK_POS:
                CMD_LookPos(_data);
                break;
            case CharaScript.Type.LOOK_AT:
                CMD_LookAt(_data);
                break;
            case CharaScript.Type.EVENT:
                RunAsyncAndBlockedResume(CMD_Event(_data), null);
                break;
            case CharaScript.Type.Z_CHANGE:
                CMD_ZChange(_data);
                break;
            case CharaScript.Type.Z_NORMALIZE:
                CMD_ZNormalize(_data);
                break;
            case CharaScript.Type.ADD_COMMAND:
                CMD_AddCommand(_data);
                break;
            case CharaScript.Type.WAIT_RANDOM_ANIME:
                RunAsyncAndBlockedResume(CMD_WaitRandomAnime(_data), null);
                break;
            default:
                // 解析できないので終了させる
                yield break;
        }

        yield return null;
    }

    /// <summary>
    /// 指定位置に移動
    /// </summary>
    void CMD_Move(CharaScriptData.Data cmd)
    {
        // iParam holds a posList index, then optional flags for walk (default off) and normalize
        // (default on), then an animation number. fParam[0] is an optional Z offset.
        int no = cmd.iParam[0];
        bool isWalk = (cmd.iParam.Length > 1) ? cmd.iParam[1] != 0 : false;
        bool isNormalize = (cmd.iParam.Length > 2) ? cmd.iParam[2] != 0 : true;
        float zLocal = (cmd.fParam != null && cmd.fParam.Length > 0) ? cmd.fParam[0] : 0.0f;

        // The target is relative to the decoration part. For example, a part at (1,0,0), a posList
        // entry of (2,0,0) and a zLocal of 0.5 give (3,0,0.5).
        Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no] + new Vector3(0, 0, zLocal);
        // A positive animation number takes priority: the move is done by playing that animation,
        // and the walk and normalize flags are ignored.
        if (cmd.iParam.Length > 3 && cmd.iParam[3] > 0)
        {
            // アニメ再生
            PlayAnimeAndMoveAsync((CharaAnime)cmd.iParam[3], pos);
        }
        else
        {
            // 移動
            if (isWalk)
            {
                if (isNormalize)
                {
                    GotoWalkLiner(pos, null);
                }
                else
                {
                    GotoWalkLinerNoNormalize(pos);
                }
            }
            else
            {
                if (isNormalize)
                {
                    GotoRunningLiner(pos);
                }
                else
                {
                    GotoRunningLinerNoNormalize(pos, false, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// 現在位置の更新（ジャンプ・移動後に呼ぶべし）
    /// </summary>
    IEnumerator CMD_UpdatePos(CharaScriptData.Data cmd)
    {

        yield return null;
    }

    /// <summary>
    /// ジャンプ
    /// </summary>
    void CMD_Jump(CharaScriptData.Data cmd)
    {
        int no = cmd.iParam[0];
        float speedRatio = (cmd.fParam != null && cmd.fParam.Length > 0) ? cmd.fParam[0] : 1.0f;
        // speedRatio scales DEFAULT_JUMP_SPEED, so 0.5 jumps at half speed. When fParam is
        // missing, the default speed and height are used.
        float jumpHeight = (cmd.fParam != null && cmd.fParam.Length > 1) ? cmd.fParam[1] : DEFAULT_JUMP_HEIGHT;

        Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no];
        PlayJumpMotionAsync(pos, DEFAULT_JUMP_SPEED * speedRatio, jumpHeight, null);
    }

    /// <summary>
    /// 座標を戻す
    /// </summary>
    void CMD_Return(CharaScriptData.Data cmd)
    {
        // Runs back to the entry point, taken relative to the decoration part, without
        // normalizing.
        Vector3 pos = decoparts.transform.localPosition + m_parameter.entryPoint;
        GotoRunningLinerNoNormalize(pos, false, 1.0f);
    }

    /// <summary>
    /// アニメ再生
    /// </summary>
    bool CMD_Anime(CharaScriptData.Data cmd)
    {
        var animeNo = (CharaAnime)cmd.iParam[0];

        // Both flags default to true when missing, so an ANIME command with only an animation
        // number plays it as a loop.
        bool isLoop = (cmd.iParam.Length > 1) ? cmd.iParam[1] != 0 : true;
        bool isWait = (cmd.iParam.Length > 2) ? cmd.iParam[2] != 0 : true;

        // Looping wins over waiting. The blocking PlayAnimeAsync is used only when looping is off
        // and waiting is on.
        if (isLoop == true)
        {
            animeManager.PlayLoop((CharaAnime)cmd.iParam[0], false);
        }
        else if (isWait == true)
        {
            PlayAnimeAsync((CharaAnime)cmd.iParam[0], false);
        }
        else
        {
            animeManager.Play((CharaAnime)cmd.iParam[0], null, false);
        }

        return isWait;
    }

    /// <summary>
    /// 指定位置を見る
    /// </summary>
    void CMD_LookPos(CharaScriptData.Data cmd)
    {
        int no = cmd.iParam[0];
        // Like MOVE and JUMP, this position is offset by the decoration's position.
        Vector3 pos = decoparts.transform.localPosition + m_parameter.posList[no];
        SetLookDirection(pos);
    }

    /// <summary>
    /// 向きを変更
    /// </summary>
    void CMD_LookAt(CharaScriptData.Data cmd)
    {
        bool isFront = cmd.iParam[0] != 0 ? true : false;
        bool isRight = cmd.iParam[1] != 0 ? true : false;
        // When the part is turned, the requested left or right is swapped so the facing stays
        // correct relative to the part.
        if (decoparts.IsTurned() == true)
        {
            // 左右反転フラグがしてある場合は左右を逆にする
            isRight = !isRight;
        }
        character.SetFrontOrBack(isFront);
        character.SetLeftOrRight(isRight);
    }

    /// <summary>
    /// イベント
    /// </summary>
    IEnumerator CMD_Event(CharaScriptData.Data cmd)
    {
        // Without a recvEvent callback the event command completes at once.
        if (m_parameter.recvEvent != null)
        {
            int no = cmd.iParam[0];
            bool isTimer = cmd.fParam != null && cmd.fParam.Length > 0 ? true : false;
            float timer = (cmd.fParam != null && cmd.fParam.Length > 0) ? cmd.fParam[0] : 0.0f;

            // Polls the event number once per frame. With an fParam timeout it gives up after that
            // many seconds; without one it waits until recvEvent returns true.
            while (m_parameter.recvEvent(no) == false)
            {
                if (isTimer == true)
                {
                    timer -= Time.deltaTime;
                    if (timer <= 0.0f)
                    {
                        break;
                    }
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// Ｚ変更
    /// </summary>
    void CMD_ZChange(CharaScriptData.Data cmd)
    {
        float z = cmd.fParam[0];

        Vector3 pos = GetPosition();
        SetPosition(new Vector3(pos.x, pos.y, pos.z + z));
    }

    /// <summary>
    /// Ｚ正規化
    /// </summary>
    void CMD_ZNormalize(CharaScriptData.Data cmd)
    {
        SetNormalizePosition();
    }

    /// <summary>
    /// 環境依存のコマンドを追加する
    /// </summary>
    void CMD_AddCommand(CharaScriptData.Data cmd)
    {
        int no = cmd.iParam[0];
        var data = m_parameter.getCommand(no, m_parameter.userData);
        // The new commands go after the current end of the list, so they run once the blocks
        // already queued have been read.
        m_localCommand.AddRange(data.data);
    }

    /// <summary>
    /// 指定時間待機する（ランダムでアニメ再生）
    /// </summary>
    IEnumerator CMD_WaitRandomAnime(CharaScriptData.Data cmd)
    {
        var animeNo = (CharaAnime)cmd.iParam[0];

        // Random.Range with floats can return either end of the range, so the total wait lies from
        // fParam[0] to fParam[1] seconds.
        var waitTimer = Random.Range(cmd.fParam[0], cmd.fParam[1]);
        var randTimer = 1.0f;
        var randValue = 20;

        // Captures the looping animation and the shadow state at the start, so that each random
        // animation can restore them.
        var currentAnime = animeManager.CurrentAnime;

        var isShadow = IsShadowEnable();

        while (waitTimer > 0.0f)
        {
            // A roll happens only while no animation is playing and at least one second has passed
            // since the last roll. The integer Random.Range(0, 100) gives 0 to 99, so a value
            // under 20 is a 20 percent chance.
            if ((animeManager.IsPlaying() == false) && (randTimer <= 0.0f))
            {
                // アニメ終了後にN％の確率でアニメ再生
                if (Random.Range(0, 100) < randValue)
                {
                    // When the random animation ends, the callback returns to the captured loop.
                    // It hides the shadow again if the shadow was off when the command began.
                    animeManager.PlayWithCallbacks(animeNo, () =>
                    {
                        animeManager.PlayLoop(currentAnime, false);

                        if (isShadow == false)
                        {
                            HideShadow();
                        }

                    }, null, false);
                }
                // Resetting after every roll, hit or miss, limits the rolls to about one per
                // second.
                randTimer = 1.0f;
            }

            waitTimer -= Time.deltaTime;
            randTimer -= Time.deltaTime;
            yield return null;
        }
    }
}
