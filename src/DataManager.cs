using UnityEngine;

/// <summary>
/// A plain singleton: MainManager.Awake uses it before any Awake of its own could run.
/// </summary>
public class DataManager
{
    public static readonly DataManager it = new DataManager();

    private string stage_data;

    public void LoadStageData()
    {
        stage_data = Resources.Load<TextAsset>("StageData").text;
    }
}
