/*
 * Serializable data shapes for an upgrade event. The event holds its remaining time, a button name
 * and a list of targets, and each target lists the items it requires. Because the fields are
 * public, field-based serializers can fill them.
 */
using System.Collections.Generic;
using System;



[Serializable]
public class UpgradeEventResModel : BaseModel<UpgradeEventResModel>
{
	//アップグレードイベント終了までの残り時間
	public float remainingEndTime;
    //開くボタン名
    public string buttonName;
    //アップグレードターゲット
    public List<UpgradeTargetResModel> targets;
}

[Serializable]
public class UpgradeTargetResModel
{
	//アップグレードターゲットID
	public int id;
    //マップ設備ID
    public int targetId;
    //次回アップ対象
    public int nextId;
    //アップグレード所要時間
    public int time;
    //アップグレード名
    public string description;
    //アセットパス
    public string assetPath;
    //スケール[XX,YY,ZZ]
    public List<float> scale;
    //色[RR,GG,BB]
    public List<int> color;
    //アイテムリスト
	public List<UpgradeItemResModel> items;
}

[Serializable]
public class UpgradeItemResModel
{
	//アイテムID
	public int itemId;
	//アイテム毎数
	public int itemCount;
    //スケール[XX,YY,ZZ]
    public List<float> scale;

}
