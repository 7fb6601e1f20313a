/*
 * Drives the game's scenes end to end through Scenes.Load, which wipes saved prefs unless fresh is
 * false, resets the store connection and the Play Games records, and captures console output as
 * Scenes.Log. Each test seeds or clears progress, loads a scene and then pokes it through Engine
 * (focus, back key, frames) or GameScene.Wait. It then checks the UI objects, the reloaded
 * progress, the Play Games achievements and scores, or the log text. Shared statics that a test
 * changes, such as the pay flag, the platform, the UI culture and Engine.quit, are put back before
 * the test ends.
 */
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class JobTests
{
    /// <summary>
    /// Scenes.Load clears this singleton's Achievements, Steps and Scores, so lookups here see only
    /// what the current test caused.
    /// </summary>
    static PlayGamesPlatform games => PlayGamesPlatform.Instance;

    [Fact]
    public void MainSceneStartsOnSavedProgress()
    {
        // Load is called with fresh: false, which keeps prefs, so the old ones are deleted here
        // first and only the values seeded below exist.
        PlayerPrefs.DeleteAll();
        ObscuredPrefs.SetInt("CLEAR_STAGE_NUM", 12);
        ObscuredPrefs.SetInt("MAGIC_TOUCH", 4);
        ObscuredPrefs.SetInt("SUPPORT_COUNT", 2);
        ObscuredPrefs.SetString("REMOVE_AD", "true");
        PlayerPrefs.SetInt("MuteBGM", 1);
        PlayerPrefs.SetInt("CONTINUE_COUNT", 3);

        GameScene s = Scenes.Load(fresh: false);

        Assert.Equal(12, s.main.clear_stage_num);
        // The magic touch count is read from its label, hence the string "4".
        Assert.Equal("4", s.txt_magic_touch.text);
        Assert.Equal(2, s.main.support_count);
        Assert.Equal(3, s.main.continue_count);
        Assert.True(s.main.on_mute);
        Assert.True(s.main.remove_ad);
        Assert.False(s.title.btn_no_ads.gameObject.activeSelf);
        Assert.False(s.title.img_help.gameObject.activeSelf);
        Assert.False(s.game.gameObject.activeSelf || s.pause.gameObject.activeSelf || s.shop.gameObject.activeSelf);
        Assert.False(s.indicator.activeSelf);
        // 760 is the resting y of the hidden notice panel, the same value the notice test sees
        // after it slides out.
        Assert.Equal(760, s.indicator.transform.localPosition.y);
    }

    [Fact]
    public void MapSceneSetsUpOnlyTheGameAndIgnoresFocus()
    {
        PlayerPrefs.DeleteAll();
        ObscuredPrefs.SetInt("CLEAR_STAGE_NUM", 5);
        // The Map scene ignores the saved stage 5, leaving the count at 0 and the label at "0".
        GameScene s = Scenes.Load("Map", fresh: false);
        Assert.Equal("0", s.txt_magic_touch.text);
        Assert.Equal(0, s.main.clear_stage_num);

        // Hidden pause plus PLAY state are what make a focus return in the main scene pause or
        // show an ad; here a second passes and neither happens.
        s.pause.gameObject.SetActive(false);
        s.main.state = CurrentState.PLAY;
        Engine.Focus(true);
        s.Wait(1);
        Assert.False(s.pause.gameObject.activeSelf);
        Assert.DoesNotContain("interstitial", Scenes.Log);
    }

    [Fact]
    public void StartConnectsTheServices()
    {
        Scenes.Load();
        // Starting reports the installation achievement fully (100) and logs the store's
        // successful initialization.
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_installation]);
        Assert.Contains("OnInitialized: PASS", Scenes.Log);
    }

    [Fact]
    public void InterstitialShowsHalfASecondAfterReturnAndReloads()
    {
        GameScene s = Scenes.Load();
        // Reaching AD_SHOW_STAGE in PLAY state is the condition for an interstitial on focus
        // return.
        s.main.ClearStage(State.AD_SHOW_STAGE);
        s.main.state = CurrentState.PLAY;
        Engine.Focus(true);
        // Nothing at 0.4 s but shown by 0.6 s, so the delay lies between the two.
        s.Wait(0.4f);
        Assert.DoesNotContain("interstitial shown", Scenes.Log);
        s.Wait(0.2f);
        Assert.Contains("interstitial shown", Scenes.Log);

        // A second return showing another ad proves one was reloaded; Split gives pieces, so
        // occurrences are pieces minus one.
        Engine.Focus(true);
        s.Wait(1);
        Assert.Equal(2, Scenes.Log.Split("interstitial shown").Length - 1);
    }

    [Fact]
    public void NoInterstitialOnTitleOrShopWithAdsRemovedOrTooFewStages()
    {
        // Repeats the positive interstitial setup, applies one change, then expects no
        // "interstitial" text in the log at all.
        void NoAd(System.Action<GameScene> change)
        {
            GameScene s = Scenes.Load();
            s.main.ClearStage(State.AD_SHOW_STAGE);
            s.main.state = CurrentState.PLAY;
            change(s);
            Engine.Focus(true);
            s.Wait(1);
            Assert.DoesNotContain("interstitial", Scenes.Log);
        }
        NoAd(s => s.main.state = CurrentState.TITLE);
        NoAd(s => s.main.state = CurrentState.SHOP);
        NoAd(s => s.main.PurchaseRemoveAd());
        // One stage short of the threshold.
        NoAd(s => s.main.ClearStage(State.AD_SHOW_STAGE - 1));
    }

    [Fact]
    public void ReturnPausesThePlayUnlessARewardAdRuns()
    {
        GameScene s = Scenes.Load();
        s.main.state = CurrentState.FAILED;
        // In FAILED state a set action flag stands for a running reward ad, so the return does not
        // pause; the check follows Focus with no Wait, so pausing happens at once.
        s.game.action = true;
        Engine.Focus(true);
        Assert.False(s.pause.gameObject.activeSelf);

        s.game.action = false;
        Engine.Focus(true);
        Assert.True(s.pause.gameObject.activeSelf);
    }

    [Fact]
    public void FinishedRewardAdGrantsAMagicTouch()
    {
        GameScene s = Scenes.Load();
        // With the default ad result, a finished ad grants one touch, a notice with its sound, and
        // clears the dim and action flag.
        s.main.ShowRewardAd();
        Assert.Equal("1", s.txt_magic_touch.text);
        Assert.True(s.indicator.activeSelf);
        Assert.Contains("[sound] sfx_indicator_common", Scenes.Log);
        Assert.False(s.dimmed.activeSelf || s.game.action);
    }

    [Fact]
    public void SkippedRewardAdGrantsNothingAndUndims()
    {
        GameScene s = Scenes.Load();
        // Skipped makes the same call grant nothing and show no notice.
        Advertisement.NextResult = ShowResult.Skipped;
        s.main.ShowRewardAd();
        Assert.Equal("0", s.txt_magic_touch.text);
        Assert.False(s.indicator.activeSelf);
        Assert.False(s.dimmed.activeSelf || s.game.action);
    }

    [Fact]
    public void MagicTouchCountFollowsStopsAtZeroAndIsKept()
    {
        GameScene s = Scenes.Load();
        // Decreasing at zero stays at zero, so two increases give 2, not 1.
        s.main.DecreaseMagicTouch();
        s.main.IncreaseMagicTouch();
        s.main.IncreaseMagicTouch();
        Assert.Equal("2", s.txt_magic_touch.text);

        // Reloading without fresh proves the count was saved.
        s = Scenes.Load(fresh: false);
        Assert.Equal("2", s.txt_magic_touch.text);
    }

    [Fact]
    public void ClearedStageIsSavedReportedAndRewardedEveryNinth()
    {
        GameScene s = Scenes.Load();
        // 18 is twice nine, unlocking stage2_climber and posting 18 as the score; 19 must add no
        // second climber achievement.
        s.main.ClearStage(18);
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_stage2_climber]);
        Assert.Equal(18, games.Scores[GPGSIds.leaderboard_best_climber]);
        s.main.ClearStage(19);
        Assert.Single(games.Achievements.Keys, id => id.Contains("_climber"));

        s = Scenes.Load(fresh: false);
        Assert.Equal(19, s.main.clear_stage_num);
    }

    [Fact]
    public void NoticeSlidesInHidesAndDropsOneThatComesMeanwhile()
    {
        GameScene s = Scenes.Load();
        // The second notice arrives while the first shows and is dropped; at 0.5 s the panel sits
        // at 610 with "first", and by 2.7 s it is hidden back at 760.
        s.main.ShowIndicator("first");
        s.main.ShowIndicator("second");
        s.Wait(0.5f);
        Assert.Equal(610, s.indicator.transform.localPosition.y);
        Assert.Equal("first", s.txt_indicator.text);
        s.Wait(2.2f);
        Assert.False(s.indicator.activeSelf);
        Assert.Equal(760, s.indicator.transform.localPosition.y);

        // Once the panel is idle, a new notice is shown normally.
        s.main.ShowIndicator("second");
        Assert.Equal("second", s.txt_indicator.text);
    }

    [Fact]
    public void UnpaidPurchaseUndimsAndGrantsNothing()
    {
        GameScene s = Scenes.Load();
        // Without PayForTests the store declines payment, so the dim is removed and nothing is
        // granted.
        s.iap.BuyProductID(IAPManager.product_item_1);
        Assert.Contains("PaymentDeclined", Scenes.Log);
        Assert.False(s.dimmed.activeSelf);
        Assert.Equal("0", s.txt_magic_touch.text);

        // An unknown product id fails before reaching the store.
        s.iap.BuyProductID("item_9");
        Assert.Contains("BuyProductID: FAIL", Scenes.Log);
    }

    /// <summary>
    /// The finally block turns paying off again even if a purchase throws, so later tests still see
    /// declined payments.
    /// </summary>
    static GameScene Buy(params string[] products)
    {
        GameScene s = Scenes.Load();
        UnityPurchasing.PayForTests = true;
        try
        {
            foreach (string product in products)
                s.iap.BuyProductID(product);
        }
        finally
        {
            UnityPurchasing.PayForTests = false;
        }
        return s;
    }

    [Fact]
    public void PaidPurchasesAreGranted()
    {
        GameScene s = Buy("item_1", "item_2", "support", "remove_ad");
        // item_1 gives 5 (see the Korean test), so item_2 gives the other 30; the notice stays
        // item_1's because later ones arrive while it shows.
        Assert.Equal("35", s.txt_magic_touch.text);
        Assert.Equal("You have purchased a Magic Touch x5.", s.txt_indicator.text);
        Assert.Contains("[sound] sfx_indicator_cash", Scenes.Log);
        Assert.False(s.dimmed.activeSelf);
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_foolish_motion]);
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_support]);
        // The support purchase adds one step to the incremental achievement and is saved as
        // support_count 1.
        Assert.Equal(1, games.Steps[GPGSIds.achievement_support_1000]);
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_purchase_used]);
        Assert.False(s.title.btn_no_ads.gameObject.activeSelf || s.title.img_help.gameObject.activeSelf);

        s = Scenes.Load(fresh: false);
        Assert.True(s.main.remove_ad);
        Assert.Equal(1, s.main.support_count);
    }

    [Fact]
    public void ForgedReceiptGrantsNothingAndUndims()
    {
        GameScene s = Scenes.Load();
        // Dimming first shows that a rejected receipt still clears the dim.
        s.shop.PurchaseDimmed(true);
        s.iap.ProcessPurchase(new PurchaseEventArgs(new Product("item_1", "item_1") { receipt = "forged" }));
        Assert.Equal("0", s.txt_magic_touch.text);
        Assert.False(s.dimmed.activeSelf);
        Assert.False(games.Achievements.ContainsKey(GPGSIds.achievement_purchase_used));
    }

    [Fact]
    public void SubscriptionGrantsNothingYetUndimsAndCounts()
    {
        // A subscription grants no items and no notice, yet counts as a used purchase.
        GameScene s = Buy("support_subscription");
        Assert.Equal("0", s.txt_magic_touch.text);
        Assert.False(s.indicator.activeSelf || s.dimmed.activeSelf);
        Assert.Equal(100, games.Achievements[GPGSIds.achievement_purchase_used]);
    }

    [Fact]
    public void NoticeComesInThePlayersLanguage()
    {
        // The Korean UI culture selects the Korean notice text; finally restores the invariant
        // culture for later tests.
        CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
        try
        {
            Assert.Equal("Magic Touch x5를 구입하셨습니다.", Buy("item_1").txt_indicator.text);
        }
        finally
        {
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        }
    }

    [Fact]
    public void RestoreRunsOnApplePlatformsOnly()
    {
        GameScene s = Scenes.Load();
        s.iap.RestorePurchases();
        Assert.Contains("Not supported on this platform", Scenes.Log);

        // Pretends to be an iPhone, where restoring is supported, and sets Android back afterwards
        // so later tests do not run as iPhone.
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            s.iap.RestorePurchases();
        }
        finally
        {
            Application.platform = RuntimePlatform.Android;
        }
        Assert.Contains("RestorePurchases continuing: True", Scenes.Log);
    }

    [Fact]
    public void BackKeyPausesThePlayAndQuitsOnTheTitle()
    {
        GameScene s = Scenes.Load();
        s.main.state = CurrentState.PLAY;
        // The back key is handled on the next frame, hence Frame after Back; it pauses during PLAY
        // and quits on TITLE.
        Engine.Back();
        Engine.Frame();
        Assert.True(s.pause.gameObject.activeSelf);
        Assert.False(Engine.quit);

        s.main.state = CurrentState.TITLE;
        Engine.Back();
        Engine.Frame();
        Assert.True(Engine.quit);
        // Engine.quit is shared static state, so it is cleared for later tests.
        Engine.quit = false;
    }
}
