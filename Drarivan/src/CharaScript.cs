using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parameter of CharacterState_Decoparts_Script: the command list that a cat runs at a decoration part, the points
/// that the commands name by index (posList, entryPoint), and the decoration's callbacks.
/// </summary>
public class CharaScript
{
	/// <summary>
	/// Script commands. NEXT, END, WAIT and WAIT_RANDOM_ANIME end a chunk of commands that run together.
	/// </summary>
	public enum Type
	{
		NEXT,				// ここまで実行して次へ
		END,				// 終了
		WAIT,				// 待機
		MOVE,				// 指定位置に移動
		UPDATE_POS,			// 現在位置の更新
		JUMP,				// ジャンプ
		RETURN,				// 入口に戻る
		ANIME,				// アニメ再生
		LOOK_POS,			// 指定位置を見る
		LOOK_AT,			// 向きを変更
		EVENT,				// デコパーツにイベントを送る
		Z_CHANGE,			// Ｚ変更
		Z_NORMALIZE,		// Ｚ正規化
		ADD_COMMAND,		// 環境依存のコマンドを追加
		WAIT_RANDOM_ANIME,	// 指定時間待機（ランダムでアニメ再生）
	}

	public Vector3 entryPoint;
	public List<Vector3> posList = new List<Vector3>();
	public CharaScriptData cmdList;
	public object userData;

	public Action<object> onMoving;
	public Action<object> onFinish;
	// イベント番号を受け取り、進めてよければ true
	public Func<int, bool> recvEvent;
	// 追加コマンドを返す (番号, userData)
	public Func<int, object, CharaScriptData> getCommand;
}
