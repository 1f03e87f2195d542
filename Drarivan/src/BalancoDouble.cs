using UnityEngine;

/// <summary>
/// 2人乗りのブランコ。板の表示は BalancoViewDouble が受け持つ
/// </summary>
public class BalancoDouble : Balanco
{
}
