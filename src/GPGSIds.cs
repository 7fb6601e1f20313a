/// <summary>
/// Play Games ids. The console's real ids are not in the project, so each value is a placeholder:
/// its own name.
/// </summary>
public static class GPGSIds
{
    public const string achievement_installation = "achievement_installation";
    /// <summary>
    /// Ten per-stage ids follow, stage1 to stage10 with no gaps; none exists for a higher stage
    /// number.
    /// </summary>
    public const string achievement_stage1_climber = "achievement_stage1_climber";
    public const string achievement_stage2_climber = "achievement_stage2_climber";
    public const string achievement_stage3_climber = "achievement_stage3_climber";
    public const string achievement_stage4_climber = "achievement_stage4_climber";
    public const string achievement_stage5_climber = "achievement_stage5_climber";
    public const string achievement_stage6_climber = "achievement_stage6_climber";
    public const string achievement_stage7_climber = "achievement_stage7_climber";
    public const string achievement_stage8_climber = "achievement_stage8_climber";
    public const string achievement_stage9_climber = "achievement_stage9_climber";
    public const string achievement_stage10_climber = "achievement_stage10_climber";
    public const string achievement_foolish_motion = "achievement_foolish_motion";
    public const string achievement_support = "achievement_support";
    /// <summary>
    /// A separate id from achievement_support: the PlayGames stub keeps progress and steps per id
    /// string, so the two are counted apart.
    /// </summary>
    public const string achievement_support_1000 = "achievement_support_1000";
    public const string achievement_purchase_used = "achievement_purchase_used";
    /// <summary>
    /// The only leaderboard id here; in the PlayGames stub a score reported to it replaces the kept
    /// one only when it is higher.
    /// </summary>
    public const string leaderboard_best_climber = "leaderboard_best_climber";
}
