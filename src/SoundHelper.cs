/// <summary>
/// Resource names of the sound clips.
/// </summary>
public class SoundHelper
{
    public const string sfx_indicator_common = "sfx_indicator_common";
    public const string sfx_indicator_cash = "sfx_indicator_cash";
}
