/*
 * Runs one character's sprite animation, together with the tool and option-part sprites that
 * follow it. Every public Play overload funnels into _Play. _Play fires the pending completion
 * callback, resets per-play state, stores the animation, repeat count and callback, and starts the
 * clips through _SetAnime. Static tables filled by the _Register methods map each CharaAnime to
 * clip names that depend on facing, to tool definitions and to option-part clips; ActiveOption and
 * DeactiveOption keep per-instance option tables in step with them. Each Update re-aims the
 * sprites after a facing change, replays or stops the body clip when it ends, aligns tool clip
 * time with the body, and runs sound and gimmick hooks when the body frame changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// エディタの共有プロップに依存しないキャラクターのアニメーション管理クラス
/// </summary>
public partial class CharacterAnimeManager : MonoBehaviour
{
    #region publicメソッド

    /// <summary>
    /// 再生中チェック
    /// No.1203 お迎え中にスパーパジャマで歩き回ることへの対処
    /// </summary>
    public bool IsPlaying()
    {
        // Reports only the body exSpriteAnimation; tool and option clips are not consulted.
        return spriteAnime.IsPlaying();
    }

    /// <summary>
    /// Static and free of instance state, so callers can test any CharaAnime value; EyeWalk counts
    /// as walking just like Walk.
    /// </summary>
    public static bool IsWalkAnime(CharaAnime anime)
    {
        if (anime == CharaAnime.Walk || anime == CharaAnime.EyeWalk)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// アニメーションをループしない状態で再生する
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="completed"></param>
    /// <param name="force"></param>
    /// <returns></returns>
    public bool Play(CharaAnime anime, Action completed = null, bool force = false, bool breakEye = true)
    {
        // A repeat of 1 means _UpdateAnimeControll calls _Stop, and so the callback, after the
        // first pass ends.
        return _Play(anime, 1, completed, null, force, breakEye);
    }

    /// <summary>
    /// コールバック付きで再生する
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="completed"></param>
    /// <param name="callbacks"></param>
    /// <param name="force"></param>
    /// <returns></returns>
    public bool PlayWithCallbacks(CharaAnime anime, Action completed = null, CALLBACK_INFO[] callbacks = null, bool force = false)
    {
        return _Play(anime, 1, completed, callbacks, force);
    }

    /// <summary>
    /// アニメーションをループ再生する
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="force"></param>
    /// <returns></returns>
    public bool PlayLoop(CharaAnime anime, bool force = false, bool breakEye = true)
    {
        // A repeat of -1 makes _UpdateAnimeControll replay the clip each time it stops, and no
        // completion callback is stored.
        return _Play(anime, -1, null, null, force, breakEye);
    }

    /// <summary>
    /// アニメーションを指定回数で再生する。CharacterAnimationRepeatは無限に対応していない
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="repeat"></param>
    /// <param name="completed"></param>
    /// <param name="force"></param>
    /// <returns></returns>
    public bool Play(CharaAnime anime, int repeat, Action completed = null, bool force = false, bool breakEye = true)
    {
        // The repeat count is taken as given: 0 or a negative value reaches the looping branch
        // once it has been decremented, so only positive counts end with _Stop.
        return _Play(anime, repeat, completed, null, force, breakEye);
    }

    /// <summary>
    /// Treats Walk and EyeWalk as one animation, so a Walk request while EyeWalk plays (or the
    /// reverse) is refused by _Play unless force is set, and the current cycle keeps running.
    /// </summary>
    bool _IsSameAnime(CharaAnime a, CharaAnime b)
    {
        if (a == b || (a == CharaAnime.Walk && b == CharaAnime.EyeWalk) || (b == CharaAnime.Walk && a == CharaAnime.EyeWalk))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// アニメーション実行時間取得
    /// </summary>
    /// <returns></returns>
    public float GetAnimeLength(CharaAnime anime)
    {
        // The clip name is resolved for the current Direction, so a two-name animation reports the
        // front or back clip according to where the character faces now.
        return spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).length;
    }

    /// <summary>
    /// アニメーションのフレーム数を取得
    /// </summary>
    /// <param name="anime"></param>
    /// <returns></returns>
    public int GetFrameCount(CharaAnime anime)
    {
        return spriteAnime.GetAnimation(_GetAnimeName(anime, Direction)).frameTimes.Count;
    }

    /// <summary>
    /// Returns false only when the request is refused as a repeat of the current animation; a
    /// forced call always restarts the clip even if the animation has not changed.
    /// </summary>
    bool _Play(CharaAnime anime, int repeat, Action completed, CALLBACK_INFO[] callbacks, bool force, bool breakEye = true)
    {
        // Walk randomly becomes EyeWalk before the same-animation check, unless breakEye is false.
        // With WalkToEyeWalkPersent at 20, about 20 of every 100 calls switch.
        m_BreakEye = breakEye;
        if (breakEye && anime == CharaAnime.Walk && UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent)
        {
            anime = CharaAnime.EyeWalk;
        }

        // 同じアニメーションだったら
        if (force == false && _IsSameAnime(nowAnime, anime))
        {
            return false;
        }

        // The previous play's completion callback runs here, before any state changes, so an
        // interrupted animation still reports completion to its caller.
        _CallOnPlayCompleted();

        // Resets beforeAnimeFrame to -1 so the first frame of the new clip counts as a change in
        // Update, and drops the old frame callbacks before the new ones are added.
        _Clear();

        // Must follow _Clear, otherwise the new callbacks would be wiped along with the old ones.
        _SetCallbackTable(callbacks);

        // アニメーションが切り替わった際に修正できるように、更新フレームでスケールを合わせる
        _SetSpriteLR(sprite);

        // nowAnime has to be set before _SetAnime, because _SetAnime and the tool and option
        // lookups it triggers all read nowAnime.
        this.nowAnime = anime;
        this.animeRepeat = repeat;
        // Storing the callback after _CallOnPlayCompleted has run keeps it from firing immediately
        // for the play that is just starting.
        this.onPlayCompleted = completed;

        _SetAnime();

        // ステータス依存の場合
        if (chara.IsNormal() == false)
        {
            // 色情報の更新
            chara.UpdateColor(false);
        }

        // When the character is not in its normal state, the color refresh above runs after the
        // new clip has started.
        return true;
    }

    /// <summary>
    /// 再生中のアニメーション情報
    /// </summary>
    public CharaAnime CurrentAnime
    {
        get { return this.nowAnime; }
    }

    /// <summary>
    /// 再生中のexSpriteAnimationを返す
    /// </summary>
    public exSpriteAnimation exSpriteAnime
    {
        get { return this.spriteAnime; }
    }

    /// <summary>
    /// 顧客判定フラグ getter/setter
    /// </summary>
    public bool CustomerFlag
    {
        get { return this.m_CustomerFlag; }
        set { this.m_CustomerFlag = value; }
    }
    #endregion

    /// <summary>
    /// The order matters: a facing change may replay the clip first, then stopped clips are
    /// repeated or finished, then tool clips are aligned with whatever the body is now playing.
    /// </summary>
    public void UpdateImage()
    {
        _ChangeDirection();

        // 止まったと思ったら繰り返しの処理
        _UpdateAnimeControll();

        // ツールの時合わせ
        _SyncToolAnime();
    }

    /// <summary>
    /// Unity calls this once per frame; the frame-change checks below rely on beforeAnimeFrame and
    /// beforeFrameCount carrying over from the previous call.
    /// </summary>
    public void Update()
    {
        UpdateImage();

        if(spriteAnime != null)
        {
            // Sound and gimmick hooks run only when the body's frame index differs from the one
            // seen on the last call, so a frame that stays on screen across several Updates
            // triggers them once.
            var idx	= spriteAnime.GetCurFrameIndex();

            // Because _Clear sets beforeAnimeFrame to -1, frame 0 of a freshly started clip still
            // counts as a change here.
            if( beforeAnimeFrame != idx )
            {
                // スキップしてなかったら
                if( beforeFrameCount + 1 == Time.frameCount )
                {
                    // サウンド処理
                    _UpdateSound(idx);
                }

                // ギミック処理
                _UpdateGimik(idx);

                // フレーム更新
                beforeAnimeFrame = idx;
            }
        }

        // Recorded on every call, so the check above is true only when Update ran in the directly
        // preceding frame: last at frame 100 and now 101 plays sound, but a jump from 100 to 105
        // skips it while gimmicks still run.
        beforeFrameCount	= Time.frameCount;

        // No.2675 お迎え中に街の徘徊中
        if (nowAnime == CharaAnime.Run)
        {
            // Called every frame for as long as Run is the current animation.
            _PlayRunningSE();
        }
    }

    #region プライベートメソッド
    /// <summary>
    /// ツールアニメのフレームをキャラアニメに合わせる
    /// </summary>
    void _SyncToolAnime()
    {
        // キャラ本体のアニメが無かったら
        if (spriteAnime == null)
        {
            return;
        }

        // When the body has no current animation, every tool keeps its own timing for this frame.
        var curAnimeState	= spriteAnime.GetCurrentAnimation();

        // アニメーションが無かったら処理しない
        if(curAnimeState == null)
        {
            return;
        }

        // The body's playback time is copied as is, so each tool clip has to be laid out on the
        // same timeline as the body clip it accompanies.
        var time    = curAnimeState.time;

        // Null entries and tools without a current clip are skipped rather than removed; the list
        // is only emptied by _StopToolAnime.
        for (int i = 0, n = playingToolAnime.Count; i < n; ++i)
        {
            var anime = playingToolAnime[i];

            if (anime == null)
            {
                continue;
            }

            // ツール側にアニメーションが無かったら
            curAnimeState	= anime.GetCurrentAnimation();

            if (curAnimeState == null)
            {
                continue;
            }

            // Overwrites the tool state's time every frame, so a tool clip never drifts from the
            // body even if it is longer or shorter.
            curAnimeState.time = time;
        }
    }

    /// <summary>
    /// キャラクターの向きが変わったかチェックする
    /// </summary>
    void _ChangeDirection()
    {
        // Direction is read from the Character each call; nothing happens until it differs from
        // the value stored last time.
        if(beforeDirection == Direction)
        {
            return;
        }

        // The old value is kept so the comparisons below can tell which axis changed.
        var beforeDir	= beforeDirection;

        // Updated before the replay so that _SetAnime and the option z-order code see only the new
        // facing.
        beforeDirection	= Direction;

        // 前後判定の組が変わっていたら再生する
        if (Character.IsEqualFrontBack(Direction, beforeDir) == false)
        {
            // Only a front/back change needs new clips, since two-name animations and tool
            // definitions choose by front or back; a pure left/right turn keeps the clip running.
            _SetAnime();
        }

        // A left/right change mirrors the body, tools and active options without restarting any
        // clip.
        if (Character.IsEqualLeftRight(Direction, beforeDir) == false)
        {
            _SetSpriteLR(sprite);
            _SetOtherAnimeLR();
        }
    }

    /// <summary>
    /// HFlip is called only when the sign of scale.x disagrees with the facing: a left facing wants
    /// a negative x, any other facing a zero or positive one. Calling it again for the same facing
    /// therefore changes nothing.
    /// </summary>
    void _SetSpriteLR(exSprite sprite)
    {
        // 右判定だった場合スケールを反転する
        var scale	= sprite.scale;

        if((Character.IsLeft(Direction) && scale.x >= 0f) ||
            (Character.IsLeft(Direction) == false && scale.x < 0f))
        {
            sprite.HFlip();
        }
    }

    /// <summary>
    /// Mirrors a child's local position in the same way: a left facing wants a negative x and any
    /// other facing a zero or positive one.
    /// </summary>
    void _SetTransformPositionLR(Transform trans)
    {
        var localPos    = trans.localPosition;

        // 右判定だった場合スケールを反転する
        if ((Character.IsLeft(Direction) && localPos.x >= 0f) ||
            (Character.IsLeft(Direction) == false && localPos.x < 0f))
        {
            // Only x is negated; for example, (0.3, 0.1, 0) seen while facing left becomes (-0.3,
            // 0.1, 0).
            trans.localPosition = Vector3.Scale(localPos, new Vector3(-1f, 1f, 1f)); 
        }
    }
    #endregion

    #region Unityメソッド
    /// <summary>
    /// Runs before any Play call can reach spriteAnime, sprite or chara, which are all cached here
    /// from the same GameObject.
    /// </summary>
    void Awake()
    {
        // Play, SetFrame, _Stop and the Direction property read these components without null
        // checks, so the GameObject has to carry them.
        spriteAnime	= GetComponent<exSpriteAnimation>();
        sprite		= GetComponent<exSprite>();
        chara		= GetComponent<Character>();
        accessoryManager = GetComponent<CharacterAccessoryManager>();
        // Each instance gets its own CharacterLayer, which _SetOptionZindex uses to turn option
        // order indices into z values.
        characterLayer = new CharacterLayer();

        // 影の取得
        if (shadow != null)
        {
            shadowSprite	= shadow.GetComponent<exSprite>();
        }

        // 方向変更検知用変数初期化
        beforeDirection	= Character.DIRECTION.Right;

        // カメラの登録
        switch( this.targetCameraType )
        {
        // The render camera is chosen from targetCameraType; for any other value the sprite's
        // camera is left unchanged.
        case TargetCameraType.UI:
            this.sprite.renderCamera	= UICamera.Get();
            break;
        case TargetCameraType.Game:
            this.sprite.renderCamera	= GameCamera.Get();
            break;
        }
    }
    #endregion

	/// <summary>
	/// キャラクターの向き
	/// </summary>
	public Character.DIRECTION Direction
	{ get { return chara.Direction; } }

    /// <summary>
    /// 指定したフレームで停止
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="frame"></param>
    public void SetFrame(CharaAnime anime, int frame)
    {
        // 状態の更新をストップ
        _Stop();

        // Resolved for the current facing, so the frozen frame comes from the front or back clip
        // as appropriate.
        var animeName	= _GetAnimeName(anime, Direction);

        _SetOptionZindex(anime, Direction);

        // 指定のフレームに変更
        spriteAnime.SetFrame(animeName, frame);

        // Tools and options are posed on the same frame number as the body, and _SetToolAnimeFrame
        // adds the posed tools to playingToolAnime so the next stop releases them.
        _SetToolAnimeFrame(anime, frame);
        _SetOptionAnimeFrame(anime, frame);
        // Leaving animeState null stops _UpdateAnimeControll from treating the frozen pose as a
        // finished clip that needs repeating.
        animeState	= null;
    }

    /// <summary>
    /// Shared by _Play and by _ChangeDirection, so it has to work both for a new animation and for
    /// replaying the current one in a new facing.
    /// </summary>
    void _SetAnime()
    {
        // 現在再生中のアニメーションが再生し終わって更新された場合はないのでnowAnimeを使っている
        // この関数の処理中にnowAnimeが更新されてしまうと'_StopOtherAnime'でツールがStopしなくなる。
        // なので現在のアニメーション情報を変化させない
        var currentAnim	= nowAnime;

        // After _Stop sets nowAnime to None, a front/back turn replays the last animation from
        // prevAnime; if both are None, animeName is null and only the tool stop runs.
        if(currentAnim == CharaAnime.None)
        {
            currentAnim	= prevAnime;
        }

        var animeName	= _GetAnimeName(currentAnim, Direction);

        // Tools of the previous clip are stopped and released before the new set is acquired,
        // since _PlayToolAnime appends to the same playingToolAnime list.
        _StopOtherAnime();

        _PlayOtherAnime();

        if(animeName != null)
        {
            // Starting a clip by name restarts it; this is why a facing change that crosses front
            // and back begins the clip again from the start.
            spriteAnime.Play(animeName);
            this.animeState = this.spriteAnime.GetAnimation(animeName);
            // accessoryAnimeState keeps this value even when _Stop or SetFrame clears animeState,
            // so SyncAccessoryAnime still sees the last body clip.
            this.accessoryAnimeState = this.animeState;
        }

        // Uses the resolved animation, so option z-order follows prevAnime when nowAnime is None.
        _SetOptionZindex(currentAnim, Direction);
    }

    /// <summary>
    /// アニメが止まったらちゃんと自分状態を更新する
    /// </summary>
    void _UpdateAnimeControll()
    {
        // アニメが停止していない場合は処理しない
        if( spriteAnime == null ||
            animeState == null ||
            spriteAnime.IsPlaying() == true )
        {
            // The rest runs only when the body clip has actually stopped and a clip was started
            // through _SetAnime; SetFrame and _Stop leave animeState null to stay out of this
            // path.
            return;
        }

        // 繰り返しの場合は
        if(animeRepeat < 0)
        {
            // 視線歩きのアニメは歩きに戻す
            if (nowAnime == CharaAnime.EyeWalk)
            {
                // EyeWalk always ends after one pass. PlayLoop passes breakEye as true, so the
                // check in _Play can still pick EyeWalk again.
                PlayLoop(CharaAnime.Walk, true);
            }
            // 通常歩きの場合、視線を合わせて歩くように
            else if (m_BreakEye && nowAnime == CharaAnime.Walk && UnityEngine.Random.Range(0, 100) < WalkToEyeWalkPersent)
            {
                // Uses m_BreakEye as _Play last stored it, so a loop started with breakEye false
                // never switches here.
                PlayLoop(CharaAnime.EyeWalk, true);
            }
            else if (nowAnime == CharaAnime.Glad)
            {
                // Replays of Glad use GladMute, so only the first pass plays Glad itself.
                PlayLoop(CharaAnime.GladMute, true);
            }
            else
            {
                // Replays the same clip name directly and restarts tools and options without going
                // through _Play, so callbacks and the completion action are left untouched.
                _StopOtherAnime();
                spriteAnime.Play(animeState.name);
                _PlayOtherAnime();
            }

            // Re-applies option z-order after each loop, since a switch to another animation may
            // have changed it.
            if (nowAnime != CharaAnime.None)
            {
                _SetOptionZindex(nowAnime, Direction);
            }
        }
		// 繰り返しの時間がまだ残っていたら
		else
		{
			// レピートを減算
			animeRepeat--;

            // その後もまだ何回かシーンするなら
            if (animeRepeat > 0)
            {
                // Later passes of a counted Glad become GladMute by changing nowAnime alone. The
                // clip replayed below is still the one held in animeState.
                if (nowAnime == CharaAnime.Glad)
                {
                    nowAnime = CharaAnime.GladMute;
                }

                // A count of 3 runs like this: 3→2 replay, 2→1 replay, 1→0 stop, so the clip plays
                // three times in all.
                _StopOtherAnime();
                spriteAnime.Play(animeState.name);
                _PlayOtherAnime();

                if (nowAnime != CharaAnime.None)
                {
                    _SetOptionZindex(nowAnime, Direction);
                }
            }
			// 次で終了
			else if (animeRepeat == 0)
			{
                // Reaching zero goes through _Stop, which also fires the completion callback for
                // counted plays.
                _Stop();
			}
		}
    }

	/// <summary>
	/// Looks in m_CharaAnimeOptionParam and caches the first entry whose AnimeName matches.
	/// </summary>
	private CharaAnimeOptionParam.InnerClass GetOptionParam2(string animeName)
	{
		// Only hits are cached; a name with no entry is searched for again on every call and
		// returns null each time.
		if (!m_CacheCharaAnimeOptionParam2.ContainsKey(animeName))
		{
			foreach (var param in GameController.sInstance.m_CharaAnimeOptionParam.Param)
			{
				if (param.AnimeName == animeName)
				{
					m_CacheCharaAnimeOptionParam2.Add(animeName, param);
					break;
				}
			}
		}

		// Looked up again after the search so that both a cache hit and a fresh find return
		// through the same path.
		if (m_CacheCharaAnimeOptionParam2.ContainsKey(animeName))
		{
			return m_CacheCharaAnimeOptionParam2[animeName];
		}
		return null;
	}

    /// <summary>
    /// Sets the z position of option parts for an animation and facing, first from
    /// m_CharaAnimeOptionParamOld and then from the cached lookup in m_CharaAnimeOptionParam.
    /// </summary>
    void _SetOptionZindex(CharaAnime anime, Character.DIRECTION direction)
    {
        // None has no entry in anime2names, so it returns before the error check below.
        if (anime == CharaAnime.None)
        {
            return;
        }

        // 最初はナシ
        var paramList	= GameController.sInstance.m_CharaAnimeOptionParamOld.Param;
		// Stays null unless a match is found in the first list, which leads to the fallback lookup
		// further down.
		CharaAnimeOptionParam.InnerClass param = null;

        // 値が無い場合はエラー
        if(anime2names.ContainsKey(anime) == false)
        {
            Debug.LogError("anime2names Non hit "+anime);
            return;
        }

        // One name means the animation looks the same from front and back and uses the _Both
        // entry; two names use _Front or _Back.
        var animeNames	= anime2names[anime];

        // This first lookup chooses _Front only when direction equals Front exactly; any other
        // value, combined flags included, takes _Back.
        if (direction == Character.DIRECTION.Front)
        {
            if (animeNames.Length > 1)
            {
                // 「アニメ名」＋「_Front」
                var animeOption = AnimeNameCache.ToStringCache(anime) + "_Front";

                foreach (var innerClass in paramList)
                {
                    if (innerClass.AnimeName == animeOption)
                    {
                        param = innerClass;
                        break;
                    }
                }
            }
            else
            {
                // 「アニメ名」＋「_Both」
                var animeOption = AnimeNameCache.ToStringCache(anime) + "_Both";

                foreach (var innerClass in paramList)
                {
                    if (innerClass.AnimeName == animeOption)
                    {
                        param = innerClass;
                        break;
                    }
                }
            }
        }
        else
        {
            if (animeNames.Length > 1)
            {
                // 「アニメ名」＋「_Back」
                var animeOption = AnimeNameCache.ToStringCache(anime) + "_Back";

                foreach (var innerClass in paramList)
                {
                    if (innerClass.AnimeName == animeOption)
                    {
                        param = innerClass;
                        break;
                    }
                }
            }
            else
            {
                // 「アニメ名」＋「_Both」
                var animeOption = AnimeNameCache.ToStringCache(anime) + "_Both";

                foreach (var innerClass in paramList)
                {
                    if (innerClass.AnimeName == animeOption)
                    {
                        param = innerClass;
                        break;
                    }
                }
            }
        }

        // The fallback chooses by the Back bit instead: _Front when it is clear, _Back when it is
        // set.
        if (param == null)
        {
            if (animeNames.Length > 1)
            {
                if ((direction & Character.DIRECTION.Back) == 0)
                {
                    param = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Front");
                }
                else
                {
                    param = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Back");
                }
            }
            else
            {
                // Single-name animations use _Both in both tables.
                param = GetOptionParam2(AnimeNameCache.ToStringCache(anime) + "_Both");
            }
        }

        if (param != null)
        {
            // ぱーつ一覧から探して変更する
            foreach (var o in param.OptionParts)
            {
                // Parts with a null entry or an empty name are skipped.
                if (null != o && 0 < o.OptionName.Length)
                {
                    // Only the fixed part names in IsBaseOptionParts are repositioned; any other
                    // name in the table is ignored.
                    if (!IsBaseOptionParts(o.OptionName))
                    {
                        continue;
                    }
                    ChildObject obj;
                    // Parts that are not currently active child objects are skipped, so this
                    // method never creates objects.
                    if (m_ActiveChildObject.TryGetValue(o.OptionName, out obj))
                    {
                        // Sets the whole local position, so x and y go back to 0 while z comes
                        // from the part's order index through characterLayer.
                        obj.sprite.transform.localPosition = new Vector3(0.0f, 0.0f, characterLayer.GetOptionZValue(o.OptionOrderIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// ぱーつネームがアニメのオプションで使用可能なぱーつかチェック
    /// </summary>
    /// <param name="partsName"></param>
    /// <returns></returns>
    private bool IsBaseOptionParts(string partsName)
    {
        // Matching is exact and case-sensitive; any name outside this list returns false.
        switch (partsName)
        {
            case "HandFrontLeft":
            case "HandFrontRight":
            case "LegFrontLeft":
            case "LegFrontRight":
            case "HandBackLeft":
            case "HandBackRight":
            case "LegBackLeft":
            case "LegBackRight":
            case "Tail":
            case "Body":
            case "Head":
            case "HeadBack":
            case "HandMask":
            case "LegMask":
            case "HandTool":
                return true;
        }
        return false;
    }

	/// <summary>
	/// Used both when a counted play ends and before SetFrame poses a frame.
	/// </summary>
	void _Stop()
	{
		// アニメーションを止める
		spriteAnime.Stop();

		// その他ツールなどの動作を止める
		_StopOtherAnime();

        // prevAnime keeps the stopped animation so that a later front/back turn in _SetAnime can
        // still replay it.
        prevAnime = nowAnime;
        nowAnime = CharaAnime.None;
        animeState = null;

		// キャッシュをクリア
		_Clear();

        // The callback runs last, after state is cleared, so a callback that starts a new Play
        // sees None as the current animation and is not refused as a repeat.
        _CallOnPlayCompleted();
	}

    /// <summary>
    /// キャッシュをクリアする
    /// </summary>
    void _Clear()
    {
        // -1 is never a frame index, so the next frame read in Update always counts as changed.
        beforeAnimeFrame = -1;
        callbackTable.Clear();
    }

    /// <summary>
    /// 再生完了時に呼ばれるコールバックを飛ばす
    /// </summary>
    void _CallOnPlayCompleted()
    {
        // Does nothing when no callback is pending, so calling it twice, as _Play and _Stop can,
        // runs the action at most once.
        if (onPlayCompleted == null)
        {
            return;
        }

        // The field is cleared before the action runs, so an action that starts another play
        // stores its own callback without it being cleared or run again here.
        var completedAction    = onPlayCompleted;

        onPlayCompleted = null;
        completedAction();
    }

    #region アニメーション作成
    /// <summary>
    /// 通常アニメーションの登録
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="animeName"></param>
    static void _RegisterAnime(CharaAnime anime, string animeName)
    {
        // Dictionary.Add throws if the animation is already registered, so each CharaAnime may be
        // registered once, with one or two names.
        anime2names.Add(anime, new string[]{animeName});
    }

    /// <summary>
    /// 前後の向きで変化するアニメーションの登録
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="animeName1"></param>
    /// <param name="animeName2"></param>
    static void _RegisterAnime(CharaAnime anime, string animeName1, string animeName2)
    {
        // Index 0 is used for front facings and index 1 for all others, as GetAnimeName and
        // _GetAnimeName choose.
        anime2names.Add(anime, new string[]{animeName1, animeName2});
    }
    #endregion

    /// <summary>
    /// 現在の向きに応じたアニメーション名を取得
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    public static string GetAnimeName(CharaAnime anime, Character.DIRECTION direction)
    {
        // Public counterpart of _GetAnimeName with no registration check: an unregistered
        // animation makes the dictionary indexer throw KeyNotFoundException instead of logging and
        // returning null.
        if(anime == CharaAnime.None)
        {
            return null;
        }

        var animeNames	= anime2names[anime];

        // 要素数1の場合はそれを返す
        if(animeNames.Length == 1)
        {
            return animeNames[0];
        }

        // Chosen with Character.IsFront, the same test _GetToolAnimeDefs uses for tool types.
        return animeNames[Character.IsFront(direction) ? 0 : 1];
    }

    /// <summary>
    /// 現在の向きに応じたアニメーション名を取得
    /// </summary>
    /// <param name="anime"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    static string _GetAnimeName(CharaAnime anime, Character.DIRECTION direction)
    {
        // Logs and returns null when the animation is not registered, so callers such as _SetAnime
        // simply skip the play.
        if(anime == CharaAnime.None)
        {
            return null;
        }

        // 値が無い場合はエラー
        if(anime2names.ContainsKey(anime) == false)
        {
            Debug.LogError("anime2names Non hit "+anime);
            return null;
        }

        var animeNames	= anime2names[anime];

        // 要素数1の場合はそれを返す
        if(animeNames.Length == 1)
        {
            return animeNames[0];
        }

        // For example, a two-name animation returns name 0 while the character faces front and
        // name 1 otherwise.
        return animeNames[Character.IsFront(direction) ? 0 : 1];
    }

    /// <summary>
    /// 正面を向いているかどうかチェック(Front持ちならtrueが返る、Back持ちならfalseが返る、Both持ちならtrueが返る)
    /// </summary>
    /// <param name="anime"></param>
    /// <returns></returns>
    public static bool CheckFrontAnime(CharaAnime anime, string animeName)
    {
        // Returns false only when animeName is the second, back-facing name of a two-name
        // animation; unregistered, single-name and unmatched names all count as front.
        string[] animeNames = null;
        if (!anime2names.TryGetValue(anime, out animeNames))
        {
            return true;
        }
        if (animeNames == null)
        {
            return true;
        }
        if (animeNames.Length <= 1)
        {
            return true;
        }

        for (int i = 0; i < animeNames.Length; i++)
        {
            // The name must match exactly, and only index 1 can yield false.
            if (animeNames[i].Equals(animeName) && 1 == i)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Activates the child object named after the option and registers its exSpriteAnimation under
    /// every animation listed for that name in option2anime.
    /// </summary>
    public void ActiveOption(CharaOption option)
    {
        var name    = option.ToString();
        var obj		= AcquireChildObject(name, true);

        // The option object comes from AcquireChildObject; if it returns nothing, no tables
        // change.
        if (obj == null)
        {
            return;
        }

        obj.SetActive(true);

        exSpriteAnimation anime	= obj.GetComponent<exSpriteAnimation>();

        // An object without exSpriteAnimation is released straight away and never registered.
        if(anime == null)
        {
            ReleaseChildObject(obj);
            return;
        }

        List<KeyValuePair<CharaAnime, string[]>> animeList;

        // オプションの情報がなかったがオブジェクトが存在する場合、エラー文を表示せず、処理を終了
        if (!option2anime.TryGetValue(name,out animeList))
        {
            // This return leaves the object active but unregistered, so no clip will drive it.
            return;
        }

        foreach (var obj2anime in animeList)
        {
            // アニメ単位でアニメーションにオプションを登録
            Dictionary<exSpriteAnimation, string[]> animeTable;

            // Per-instance tables are created lazily, one per animation, on first use.
            if (!optionAnimeTable.TryGetValue(obj2anime.Key, out animeTable))
            {
                animeTable	= new Dictionary<exSpriteAnimation, string[]>();
                optionAnimeTable.Add(obj2anime.Key, animeTable);
            }

            // Dictionary.Add throws if this exSpriteAnimation is already registered for the
            // animation.
            animeTable.Add(anime, obj2anime.Value);

            // object単位でアニメーションを逆引きする為のテーブルに登録しておく
            List<CharaAnime> optionAnimes;

            // obj2optionAnime is the reverse index that DeactiveOption and _SetOtherAnimeLR go
            // through.
            if(!obj2optionAnime.TryGetValue(anime, out optionAnimes))
            {
                optionAnimes	= new List<CharaAnime>();
                obj2optionAnime.Add(anime, optionAnimes);
            }

            optionAnimes.Add(obj2anime.Key);
        }
    }

    /// <summary>
    /// Looks the option up by child name, so it only finds objects sitting directly under this
    /// transform.
    /// </summary>
    public void DeactiveOption(CharaOption option)
    {
        var targetObj	= transform.FindChild(option.ToString());

        if (targetObj == null)
        {
            return;
        }

        var obj	= targetObj.gameObject;

        // The object is released before its exSpriteAnimation is read for the table cleanup below.
        ReleaseChildObject(obj);

        // The component is read again from the object rather than kept from ActiveOption, so the
        // keys match only if the same component is still attached.
        exSpriteAnimation anime	= obj.GetComponent<exSpriteAnimation>();

        List<CharaAnime> optionAnimes;

        // When the component was never registered, the release above is all that happens.
        if(!obj2optionAnime.TryGetValue(anime, out optionAnimes))
        {
            return;
        }

        foreach (var animeKey in optionAnimes)
        {
            Dictionary<exSpriteAnimation, string[]> animeTable;

            // マッチするものがなければスキップ
            if (!optionAnimeTable.TryGetValue(animeKey, out animeTable))
            {
                continue;
            }

            animeTable.Remove(anime);

            // Emptied per-animation tables are removed, so _GetOptionAnimeInfo returns nothing for
            // animations with no active option.
            if (animeTable.Count == 0)
            {
                optionAnimeTable.Remove(animeKey);
            }
        }

        // Drops the reverse entry last, once every animation table has let go of this component.
        obj2optionAnime.Remove(anime);
    }

    #region オプションぱーつの追加
    /// <summary>
    /// Wraps a single clip name, which is then used for every facing.
    /// </summary>
    static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName)
    {
        _RegisterOptionAnime(anime, obj, new string[]{animeName});
    }

    static void _RegisterOptionAnime(CharaAnime anime, string obj, string animeName1, string animeName2)
    {
        _RegisterOptionAnime(anime, obj, new string[]{animeName1, animeName2});
    }

    /// <summary>
    /// Appends to a static per-object list, so registering the same animation twice for one object
    /// plays both entries.
    /// </summary>
    static void _RegisterOptionAnime(CharaAnime anime, string obj, string[] playAnime)
    {
        // 見つからなかったら
        List<KeyValuePair<CharaAnime, string[]>> animeList;

        if(!option2anime.TryGetValue(obj, out animeList))
        {
            animeList	= new List<KeyValuePair<CharaAnime, string[]>>();
            option2anime.Add(obj, animeList);
        }

        // Entries are only copied into instance tables when ActiveOption runs, so registrations
        // made later do not reach options that are already active.
        animeList.Add(new KeyValuePair<CharaAnime, string[]>(anime, playAnime));
    }
    #endregion

    /// <summary>
    /// Lazily yields the option animations registered for one animation and yields nothing when
    /// there are none.
    /// </summary>
    IEnumerable<KeyValuePair<exSpriteAnimation, string[]>> _GetOptionAnimeInfo(CharaAnime anime)
    {
        // 現在のアニメーションに対応するオプションが無かったら処理しない
        Dictionary<exSpriteAnimation, string[]> animeTable;

        // A missing entry ends the sequence at once instead of returning null.
        if (!optionAnimeTable.TryGetValue(anime, out animeTable))
        {
            yield break;
        }

        foreach(var obj2animes in animeTable)
        {
            yield return obj2animes;
        }
    }

    /// <summary>
    /// 指定した色のカラーを再塗り
    /// </summary>
    public void SetColor(Color _col, bool isAll = false)
    {
        // Only the root sprite and its direct children are painted, which leaves tools or
        // accessories deeper in the hierarchy untouched.
        var rootTrans	= transform;
        // When isAll is true, inactive children are included as well.
        var sprites		= base.GetComponentsInChildren<exSprite>(isAll);

        foreach (var sprite in sprites)
        {
            // 影の場合は塗らない
            if(sprite == shadowSprite)
            {
                continue;
            }
            // Sprites whose names are keys in fixedColorObjects keep their own color.
            if (fixedColorObjects.ContainsKey(sprite.name))
            {
                continue;
            }

            if(sprite != null)
            {
                // ルートの子供のみ処理
                if(sprite.transform.parent == rootTrans ||
                    sprite.transform == rootTrans)
                {
                    // Commit is called for each painted sprite so that the new color takes effect.
                    sprite.color	= _col;
                    sprite.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Option clips follow the current animation and are picked with Character.IsBack, unlike
    /// tools, which use IsFront.
    /// </summary>
    void _PlayOptionAnime()
    {
        // 現在のアニメーションに対応するオプションが無かったら処理しない
        foreach(var option2anime in _GetOptionAnimeInfo(nowAnime))
        {
            var targetAnime	= option2anime.Key;
            var animeNames	= option2anime.Value;

            // Index 1 is used only for a two-name entry while facing back; a single name plays for
            // every facing.
            targetAnime.Play(animeNames[animeNames.Length < 2 || Character.IsBack(Direction) == false ? 0 : 1]);
        }
    }

    /// <summary>
    /// アニメ毎のオプションパーツアニメを停止する
    /// </summary>
    void _StopOptionAnime()
    {
        // Stops only the options registered for the current nowAnime.
        foreach(var option2anime in _GetOptionAnimeInfo(nowAnime))
        {
            var targetAnime	= option2anime.Key;

            targetAnime.Stop();
        }
    }

    /// <summary>
    /// Poses option clips with the same name choice as _PlayOptionAnime, but for the animation
    /// passed in instead of nowAnime.
    /// </summary>
    void _SetOptionAnimeFrame(CharaAnime anime, int frame)
    {
        foreach(var option2anime in _GetOptionAnimeInfo(anime))
        {
            var targetAnime	= option2anime.Key;
            var animeNames	= option2anime.Value;
            // For example, with two names and a back facing, name 1 is posed; with one name, name
            // 0 is posed for any facing.
            var animeName	= animeNames[animeNames.Length < 2 || Character.IsBack(Direction) == false ? 0 : 1];

            targetAnime.SetFrame(animeName, frame);
        }
    }

    /// <summary>
    /// Tools are started before options; both read nowAnime, so this runs after nowAnime has been
    /// set.
    /// </summary>
    void _PlayOtherAnime()
    {
        // ツールの再生
        _PlayToolAnime();

        // オプションパーツの再生
        _PlayOptionAnime();
    }

    /// <summary>
    /// Only tools are stopped; option objects stay active and are simply restarted by the next
    /// _PlayOptionAnime.
    /// </summary>
    void _StopOtherAnime()
    {
        // ツールの停止
        _StopToolAnime();
    }

    /// <summary>
    /// Mirrors every playing tool and every active option object to the current facing without
    /// restarting them.
    /// </summary>
    void _SetOtherAnimeLR()
    {
        var playingToolCount	= playingToolAnime.Count;

        for(int i = 0; i < playingToolCount; ++i)
        {
            var anime	= playingToolAnime[i];

            _SetSpriteLR(anime.GetComponent<exSprite>());
        }

		// Covers all registered option objects, not only those tied to the current animation.
		foreach(var anime in obj2optionAnime.Keys)
		{
			_SetSpriteLR(anime.GetComponent<exSprite>() );
		}
    }
	/// <summary>
	/// Stores a color by tool name, overwriting any earlier one; it stays in effect for every later
	/// tool play with that name, whatever animation is passed.
	/// </summary>
	public void SetToolColor( CharaAnime anime, string toolName, UnityEngine.Color color )
	{
		if( toolColorSpecific.ContainsKey( toolName ) )
		{
			toolColorSpecific[ toolName ] = color;
		}
		else
		{
			toolColorSpecific.Add( toolName, color );
		}
	}

    /// <summary>
    /// Acquires, colors, shows, mirrors and plays each tool defined for nowAnime, and tracks each
    /// one in playingToolAnime until _StopToolAnime releases it.
    /// </summary>
    void _PlayToolAnime()
    {
        // アニメのツール定義リストを作成
        var defAndObjList   = ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Get();

        // The pooled list is filled with only the tool definitions that match the current facing
        // and the customer rules.
        _GetToolAnimeDefs( nowAnime, defAndObjList );

        for(int i = 0, n = defAndObjList.Count; i < n; ++i)
        {
            var defAndObj   = defAndObjList[i];
            var def         = defAndObj.Key;
            var trans       = defAndObj.Value;
            var obj         = trans.gameObject;
            var anime       = obj.GetComponent<exSpriteAnimation>();
            var sprite      = anime.GetComponent<exSprite>();

            Color color;
			// Tools with no stored color keep whatever color the sprite already has.
			if( toolColorSpecific.TryGetValue( def.ToolName, out color ) )
			{
				sprite.color = color;
			}

            if(!obj.activeInHierarchy)
            {
                obj.SetActive(true);
            }

            // Mirrored before play so that the first frame already faces the right way.
            _SetSpriteLR(sprite);
            anime.Play(def.AnimeName);
            // Each tool played here is stopped and released by the next _StopToolAnime.
            playingToolAnime.Add(anime);
        }

        // The pooled list goes back to ListPool here; its contents must not be used after this
        // line.
        ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Release(defAndObjList);
    }


    /// <summary>特殊パターンと一致している物があるか判定する </summary>
    private bool CheckAnotherPattern( CharaAnime anime, TOOL_ANIME_DEF tool )
    {
        // Without an accessory manager, no tool is ever suppressed.
        if( this.accessoryManager == null )
        {
            return false;
        }
        
        // The special patterns apply only while CustomerFlag is set: front leg tools are dropped
        // for the listed sit and sleep animations, and the front-left hand tool for the eating
        // animations.
        if( this.m_CustomerFlag )
        {
            switch( anime )
            {
                case CharaAnime.SleepBegin:
                case CharaAnime.SleepChairEnd:
                case CharaAnime.Sitdown:
                case CharaAnime.Sitdown2:
                case CharaAnime.Situp2:
                {
                    if( tool.ToolName.Equals( "LegFrontLeft" ) || tool.ToolName.Equals( "LegFrontRight" ) )
                    {
                        return true;
                    }
                }
                break;
            }

            // 食べる
            if( anime == CharaAnime.EatBegin || anime == CharaAnime.EatMiddle || anime == CharaAnime.CustomerEatMiddle )
            {
                // Only the front-left hand is suppressed while eating; other tools of those
                // animations still play.
                if( tool.ToolName.Equals( "HandFrontLeft" ) )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Fills outDefs with the registered tools that survive the customer suppression and the facing
    /// filter and whose child object can be acquired.
    /// </summary>
    void _GetToolAnimeDefs(CharaAnime anime, List<KeyValuePair<TOOL_ANIME_DEF, Transform>> outDefs)
    {
        // The list is always cleared, so an unregistered animation leaves it empty.
        outDefs.Clear();
        // アニメツール定義情報を取得
        List<TOOL_ANIME_DEF> defs;

        if(!anime2toolAnimeDef.TryGetValue(anime, out defs))
        {
            return;
        }

        // Facing is split by IsFront, so every non-front direction counts as Back here.
        var toolType    = Character.IsFront(Direction) ? ToolAnimeType.Front : ToolAnimeType.Back;

        for(int i = 0, n = defs.Count; i < n; ++i)
        {
            var def = defs[i];
            
            // The suppression check comes before AcquireChildObject, so suppressed tools are never
            // acquired.
            if( this.CheckAnotherPattern( anime, def ) )
            {
                continue;
            }

            // 前か後ろのタイプが不一致だったら見つからなかったものとして扱う
            if (def.Type != ToolAnimeType.Both && def.Type != toolType )
            {
                continue;
            }

            // A definition whose object cannot be acquired is skipped without error.
            var obj = AcquireChildObject(def.ToolName, true);

            if (obj == null)
            {
                continue;
            }

            outDefs.Add(new KeyValuePair<TOOL_ANIME_DEF, Transform>(def, obj.transform));
        }
    }

    /// <summary>
    /// Used by SetFrame to freeze tools on one frame of the given animation rather than nowAnime.
    /// </summary>
    void _SetToolAnimeFrame(CharaAnime anime, int frame)
    {
        // アニメのツール定義リストを作成
        var defAndObjList   = ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Get();

        _GetToolAnimeDefs(anime, defAndObjList);

        // アニメのツール定義リストからアニメと共に処理
        for (int i = 0, n = defAndObjList.Count; i < n; ++i)
        {
            var defAndObj   = defAndObjList[i];
            var def         = defAndObj.Key;
            var trans       = defAndObj.Value;
            var obj         = trans.gameObject;
            var toolAnime   = obj.GetComponent<exSpriteAnimation>();

            // Activated without the activeInHierarchy check used in _PlayToolAnime.
            obj.SetActive(true);

            _SetSpriteLR(toolAnime.GetComponent<exSprite>());
            toolAnime.SetFrame(def.AnimeName, frame);
            // Tracked like playing tools, so the next _StopToolAnime deactivates and releases
            // them.
            playingToolAnime.Add(toolAnime);
        }

        ListPool<KeyValuePair<TOOL_ANIME_DEF, Transform>>.Release(defAndObjList);
    }
    /// <summary>
    /// Returns the first playing tool whose GameObject name matches, or null when none does.
    /// </summary>
    exSpriteAnimation _GetToolAnimation (string name)
    {

        // 指定されたぱーつが存在しているかチェック
        exSpriteAnimation[] matchingTools = playingToolAnime.Where((anime) => anime.name == name).ToArray();

        // Only the first match is returned; any later tool with the same name is ignored.
        return ((matchingTools.Length == 0) ? null : matchingTools[0]);
    }

    /// <summary>
    /// Stops and hides tools that are still active, releases every tracked tool, then empties the
    /// list.
    /// </summary>
    void _StopToolAnime()
    {
        for(int i = 0, n = playingToolAnime.Count; i < n; ++i)
        {
            var anime	= playingToolAnime[i];
            var obj		= anime.gameObject;
			// Tools already inactive are not stopped again, but they are still released below.
			if( obj.activeSelf )
			{
				anime.Stop();
				obj.SetActive( false );
			}
            // Each entry is released once per stop, since the list is cleared right after.
            ReleaseChildObject(anime.gameObject);
        }

        // Emptying the list keeps _SyncToolAnime and _SetOtherAnimeLR from touching released
        // tools.
        playingToolAnime.Clear();
    }

    /// <summary>
    /// Appends a tool definition to the static per-animation list; Both plays for any facing, Front
    /// or Back only for the matching split.
    /// </summary>
    static void _RegisterToolAnime(CharaAnime anime, string toolObjName, string animeName, ToolAnimeType type = ToolAnimeType.Both)
    {
        List<TOOL_ANIME_DEF> animeInfo;

        if(!anime2toolAnimeDef.TryGetValue(anime, out animeInfo))
        {
            animeInfo   = new List<TOOL_ANIME_DEF>();
            anime2toolAnimeDef.Add(anime, animeInfo);
        }

        animeInfo.Add(new TOOL_ANIME_DEF(toolObjName, animeName, type));
    }

    /// <summary>
    /// Maps frame numbers to actions for the current play; _Play calls _Clear first, so only this
    /// play's callbacks remain.
    /// </summary>
    void _SetCallbackTable(CALLBACK_INFO[] callbacks)
    {
        if(callbacks == null)
        {
            return;
        }

        foreach(var info in callbacks)
        {
            // Dictionary.Add throws when two entries share a frame, so each frame can carry only
            // one action.
            callbackTable.Add(info.animeFrame, info.action);
        }
    }

    /// <summary>
    /// Passes the frame number straight to _UpdateCallback, so the number has to match the
    /// animeFrame values given in CALLBACK_INFO.
    /// </summary>
    void AnimeEvent(int frame)
    {
        _UpdateCallback(frame);
    }

    /// <summary>
    /// Frames with no registered action are ignored, and an action may run again if its frame is
    /// reported again.
    /// </summary>
    void _UpdateCallback(int frame)
    {
        Action action;

        // The table is emptied on every new play and on _Stop, so frames reported after that find
        // nothing.
        if(callbackTable.TryGetValue(frame, out action))
        {
            action();
        }
    }

    /// <summary>
    /// アクセサリーを同期させる
    /// </summary>
    public void SyncAccessoryAnime2()
    {
        // Re-initializes each worn accessory's sprite; an empty list returns at once, and null
        // entries are skipped.
        var accessoryList	= accessoryManager.GetAccessoryList();
        
        // つけていない
        if (accessoryList.Count <= 0)
        {
            return;
        }

        for (int i = 0, n = accessoryList.Count; i < n; ++i)
        {
            var accessory	= accessoryList[i];

            if (accessory != null)
            {
                accessory.InitSprite();
            }
        }
    }


    /// <summary>
    /// Sets each worn accessory to the frame key for its part type and picks its eye mode from the
    /// current animation.
    /// </summary>
    public void SyncAccessoryAnime(bool force = false)
    {
        var accessoryList	= accessoryManager.GetAccessoryList();
        
        // つけていない
        if (accessoryList.Count <= 0)
        {
            return;
        }

		// アニメーション変更時のポーズの取り方によっては
		// アクセサリの目体自動瞬き機能が働いてしまうので特別処理。名前は TR 仕様なので目だけだが。
        var bodyAnimeName	= accessoryAnimeState != null && accessoryAnimeState.clip != null ? accessoryAnimeState.clip.name : null;

        for (int i = 0, n = accessoryList.Count; i < n; ++i)
        {
            var accessory	= accessoryList[i];

            // The frame key is read for each accessory's specific part type, and its sprite name
            // drives the skip rules below.
            var key = this.GetFrameKey(accessory.specificPartType);

            var frameSpriteName	= key.spriteName;
            // The skip rules apply only to non-animated accessories whose frame sprite name starts
            // with 's', and only when a body clip name is known.
            if (0 < frameSpriteName.Length && frameSpriteName[0] == 's' && !accessory.animation)
            {
                if (null != bodyAnimeName)
                {
                    // Each listed pair skips the update while that body clip is playing: sleep03
                    // during sleepBegin_01, sleep05 during sleeping_01 and sleep04 during
                    // sleepEnd_01.
                    if (frameSpriteName == "sleep03" && bodyAnimeName == "sleepBegin_01") continue ;
                    if (frameSpriteName == "sleep05" && bodyAnimeName == "sleeping_01") continue ;
                    if (frameSpriteName == "sleep04" && bodyAnimeName == "sleepEnd_01") continue ;
                }
            }

			bool moveValid = true ;
			// During either heartbroken animation the COLOR_EYE accessory switches to the
			// heart-mark eye mode and skips the reset to normal.
			if( CurrentAnime == CharaAnime.Heartbroken || CurrentAnime == CharaAnime.HeartbrokenWalk )
			{
				if( accessory.name.Equals("COLOR_EYE") )
				{
					accessory.SetEyeMode( (int)Accessory.EYE_MODE_TYPE.HARTSMARK );
					moveValid = false ;
				}
			}

			if( moveValid )
			{
			    // Every other accessory, and COLOR_EYE outside those animations, is put back to
			    // the normal eye mode on each sync.
			    accessory.SetEyeMode( (int)Accessory.EYE_MODE_TYPE.NORMAL );
			}

            // force is passed through unchanged to the accessory's SetFrame.
            accessory.SetFrame(key, force);
        }
    }

	// 2015/07/30 妄想暴走リテイクのためにパーツの入れ替え機能を追加。
	protected static void _RegisterAccessorySpecificSprite( string spriteAnimeName, Accessory.SpecificPartType type, string targetObjectName )
	{
		// Each entry pairs a sprite animation name and part type with the name of the target
		// object; the table is static and shared by every instance.
		m_SyncSpecificPartsTable.Add( new SyncSpecificPartKey(){ spriteAnimeName = spriteAnimeName, partType = type }, targetObjectName );
	}
    
}
