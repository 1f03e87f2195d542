using System.Collections.Generic;
using Drarivan.Models;

/// <summary>
/// チュートリアルスキップ警告取得用のサーバーからのモデル
/// </summary>
[System.Serializable]
public class TutorialSkipNoteRecvModel : BaseModel<TutorialSkipNoteRecvModel>
{
    /// <summary>
    /// チュートリアル情報
    /// </summary>
    public List<TutorialSkipNoteElementModel> elements;

}

/// <summary>
/// チュートリアルスキップ警告情報取得用のサーバーからのモデル
/// </summary>
[System.Serializable]
public class TutorialSkipNoteElementModel
{
    /// <summary>
    /// チュートリアル名
    /// </summary>
    public string tutorialName;

    /// <summary>
    /// チュートリアルスキップのユーザーのUID
    /// </summary>
    public List<int> userIds;
}
