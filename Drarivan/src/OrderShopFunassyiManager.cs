/// <summary>
/// お客さんの生成・削除と状態管理を行います.
/// 数は１固定.
/// </summary>
public class OrderShopFunassyiManager : OrderIsland1CharaManager {
}
