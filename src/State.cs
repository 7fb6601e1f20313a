/// <summary>
/// Game constants. GAME_ID is a placeholder, like the ad ids in MainManager.
/// </summary>
public class State
{
    public const int AD_SHOW_STAGE = 3;
    public const string GAME_ID = "0000000";
    public const bool TEST_MODE = true;
    public const string PLACEMENT_ID = "rewardedVideo";
}
