/*
 * Central controller for the scene. In Awake it loads saved progress, the Magic Touch count, the
 * ad-removal flag and the counters from ObscuredPrefs and PlayerPrefs, then initializes the other
 * managers, passing itself to each. In Start it signs in to Google Play Games and sets up Unity
 * Ads and an AdMob interstitial. Progress and currency are read through properties and changed
 * through methods that IAPManager and the game call, such as PurchaseMagicTouch, PurchaseRemoveAd
 * and ClearStage. Focus changes trigger the interstitial and the auto-pause, and a sliding
 * indicator shows short messages, with a flag that drops new ones while one is visible.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

using CodeStage.AntiCheat.ObscuredTypes;
using GoogleMobileAds.Api;
using GooglePlayGames;

using System;

using DG.Tweening;

public class MainManager : MonoBehaviour
{
    [SerializeField] public Camera _camera;
    [SerializeField] public Camera guide_camera;

    /// <summary>
    /// Its hidden position is local y 760 and its shown position is y 610, both set in
    /// ShowIndicator and Init.
    /// </summary>
    [SerializeField] private GameObject indicator_obj;
    [SerializeField] private Text txt_indicator;

    [SerializeField] public TitleManager title_manager;
    [SerializeField] public GameManager game_manager;
    [SerializeField] public PauseManager pause_manager;
    [SerializeField] public StageManager stage_manager;
    [SerializeField] public ShopManager shop_manager;
    [SerializeField] public IAPManager iap_manager;

    /// <summary>
    /// Assigned from Application.systemLanguage only in the main-scene branch of Init; IAPManager
    /// and HandleShowResult switch on it.
    /// </summary>
    public SystemLanguage locale;
    
    /// <summary>
    /// Set true only at the end of the main-scene branch of Init; while false, both application
    /// callbacks return at once, so in the Map scene focus changes do nothing here.
    /// </summary>
    private bool first_run;
    /// <summary>
    /// True from the start of an indicator animation until its OnComplete; ShowIndicator refuses
    /// new messages while it is set.
    /// </summary>
    private bool show_indicator;

    public CurrentState state;

    public Vector3 title_pos = new Vector3(360, 640);
    public Vector3 select_pos = new Vector3(360, 640 + 2560);

    public const float TITLE_MENU_SHOW_POS_Y = -564f;
    public const float TITLE_MENU_HIDE_POS_Y = -750f;

    public int select_stage_num = 1;    

    /// <summary>
    /// Anti-cheat obscured types; the properties below convert them to plain int and bool for
    /// callers.
    /// </summary>
    private ObscuredInt _clear_stage_num = 0;
    private ObscuredInt _magic_touch_count = 0;    
    private ObscuredBool _remove_ad = false;
    private ObscuredInt _support_count = 0;

    private int _continue_count;
    /// <summary>
    /// Reset to 0 whenever a focus change schedules an interstitial.
    /// </summary>
    public int ad_show_score;
    private InterstitialAd interstitialAd;

    public bool on_mute;

    public int clear_stage_num { get { return _clear_stage_num; } }
    public int magic_touch_count { get { return _magic_touch_count; } }
    public bool remove_ad { get { return _remove_ad; } }

    public int continue_count { get { return _continue_count; } set { _continue_count = value; } }
    public int support_count { get { return _support_count; } set { _support_count = value; } }

    //어플리케이션에 포커스 진입시 State.AD_SHOW_STAGE을 클리어하지 않았다면 구글 팝업 광고를 보여준다.
    void OnApplicationFocus(bool focus)
    {
        //프로그램 실행 후 한번도 실행되지 않았다면 리턴.
        if (first_run == false)
            return;

        // Example: in PLAY with focus regained, remove_ad false and clear_stage_num at or above
        // State.AD_SHOW_STAGE, the interstitial is shown 0.5 s later; Invoke finds the method by
        // name, so renaming ShowGooglePopupAd breaks it.
        if (state != CurrentState.TITLE && state != CurrentState.SHOP)
        {
            if (focus == true)
            {
                //광고가 없다면
                if (remove_ad == false)
                {
                    //광고가 보여져야할 횟수보다 적다면 무시하고 최소한 State.AD_SHOW_STAGE스테이지를 클리어했을 경우 광고를 보여준다.
                    if (clear_stage_num < State.AD_SHOW_STAGE)
                    {

                    }
                    else
                    {
                        ad_show_score = 0;
                        Invoke("ShowGooglePopupAd", 0.5f);
                    }
                }
            }
        }

        // On regaining focus during PLAY or FAILED the pause menu opens, unless
        // game_manager.action is set, which ShowRewardAd does while a reward ad runs, so returning
        // from that ad does not pause.
        if (state == CurrentState.PLAY || state == CurrentState.FAILED)
        {
            if (focus == true)
            {
                if (game_manager.action == true)
                {

                }
                else
                {
                    pause_manager.OnShow();
                }
                    
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (first_run == false)
            return;
    }

    void Awake()
    {
        Application.targetFrameRate = 60;
        // Running Init in Awake lets managers whose Start runs later find MainManager already set
        // up and its saved values loaded.
        Init();
    }

    void Start()
    {
        InitGooglePlay();
        // On a successful sign-in the installation achievement is reported at 100 percent; a
        // failed sign-in does nothing.
        Social.localUser.Authenticate((bool result) =>
        {
            if (result)
            {
                PlayGamesPlatform.Instance.ReportProgress(GPGSIds.achievement_installation, 100.0f, null); // 언락: 설치하기
            }
            else
            {
                // 로그인 실패
            }
        });
        
        AndroidBackKeyManager.Instance.Init(this);
        InitUnityAd();
        InitGoogleAd();
    }

    private void InitGooglePlay()
    {        
        // Saved games are enabled in the configuration, and InitializeInstance has to come before
        // Activate.
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()            
            .EnableSavedGames()
            .Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();
    }
    
    private void InitUnityAd()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(State.GAME_ID, State.TEST_MODE);
        }
    }

    private void InitGoogleAd()
    {
        string app_id = "ca-app-pub-0000000000000000~0000000000";
        MobileAds.Initialize(app_id);
        RequestInterstitialAd();
    }

    private void RequestInterstitialAd()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000000";

        // Each request makes a new InterstitialAd and attaches the close handler to that instance
        // only.
        interstitialAd = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);

        interstitialAd.OnAdClosed += HandleOnInterstitialAdClosed;
    }

    public void HandleOnInterstitialAdClosed(object sender, EventArgs args)
    {
        // The closed ad is destroyed and a new one requested, so an ad is loading for the next
        // focus event.
        interstitialAd.Destroy();
        RequestInterstitialAd();
    }

    public void ShowGooglePopupAd()
    {
        // If the ad is not loaded yet, nothing shows on this call; the unloaded ad is destroyed
        // and a new request is started instead.
        if (interstitialAd.IsLoaded())               
            interstitialAd.Show();               
        else
        {
            interstitialAd.Destroy();
            RequestInterstitialAd();
        }
    }
    
    private void Init()
    {
        //게임씬이라면.
        if (SceneManager.GetActiveScene().name == "Map")
        {
            // The Map scene only initializes game_manager; locale, saved values and first_run stay
            // at their defaults.
            game_manager.Init(this);
        }
        //메인씬
        else
        {
            locale = Application.systemLanguage;

            _clear_stage_num = ObscuredPrefs.GetInt("CLEAR_STAGE_NUM", 0);
            _magic_touch_count = ObscuredPrefs.GetInt("MAGIC_TOUCH", 0);
            // A stored 1 means muted; any other value, including the default 0 for a missing key,
            // means not muted.
            this.on_mute = (PlayerPrefs.GetInt("MuteBGM") == 1) ? true : false;

            title_manager.gameObject.SetActive(true);
            title_manager.Init(this);
            DataManager.it.LoadStageData();
            // game_manager, pause_manager and shop_manager are initialized while active and
            // deactivated afterwards; stage_manager keeps its state.
            game_manager.Init(this);
            game_manager.gameObject.SetActive(false);
            stage_manager.Init(this);

            pause_manager.Init(this);
            pause_manager.gameObject.SetActive(false);

            shop_manager.Init(this);
            shop_manager.gameObject.SetActive(false);
            iap_manager.Init(this);
            first_run = true;

            string remove_ad_str = ObscuredPrefs.GetString("REMOVE_AD", "false");
            // A missing key gives "false"; bool.Parse throws FormatException on text that is not a
            // boolean.
            this._remove_ad = bool.Parse(remove_ad_str);
            title_manager.btn_no_ads.gameObject.SetActive((remove_ad) ? false : true); 

            if (remove_ad == false)
            {
                title_manager.img_help.gameObject.SetActive(true);
                title_manager.img_help.transform.DOKill();
                // DOKill first keeps repeated runs from stacking tweens; the image then bobs 5
                // units up and back every 0.8 s, looping forever.
                title_manager.img_help.transform.DOLocalMoveY(title_manager.img_help.transform.localPosition.y + 5.0f, 0.8f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                title_manager.img_help.gameObject.SetActive(false);
            }

            _continue_count = PlayerPrefs.GetInt("CONTINUE_COUNT", 0);
            _support_count = ObscuredPrefs.GetInt("SUPPORT_COUNT", 0);

            show_indicator = false;
            // Starts at the hidden position that ShowIndicator slides back to.
            indicator_obj.transform.localPosition = new Vector3(0.0f, 760, 0);
            indicator_obj.SetActive(false);
        }
    }
    
    void Update()
    {
    }

    public void DecreaseMagicTouch()
    {
        // The clamp keeps the count from going negative, so 0 stays 0;
        // game_manager.SetMagicTouchCount is then told to refresh.
        _magic_touch_count = (int)Mathf.Clamp(_magic_touch_count - 1, 0, float.MaxValue);
        game_manager.SetMagicTouchCount();
    }

    public void IncreaseMagicTouch()
    {
        _magic_touch_count = (int)Mathf.Clamp(_magic_touch_count + 1, 0, float.MaxValue);
        game_manager.SetMagicTouchCount();
    }

    public void ShowRewardAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        // action blocks the focus auto-pause while the ad is up; HandleShowResult resets it and
        // the dim for every result.
        game_manager.action = true;
        shop_manager.PurchaseDimmed(true);        
        Advertisement.Show(State.PLACEMENT_ID, options);
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a finished view grants a Magic Touch; skipped and failed views just restore the
        // state below.
        if (result == ShowResult.Finished)
        {
            //광고를 보고 스킵하지 않았다면 magic touch를 1개 추가한다.
            PurchaseMagicTouch(1);

            string magic_txt = string.Empty;

            switch (this.locale)
            {
                case SystemLanguage.Korean:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
                case SystemLanguage.Japanese:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
                case SystemLanguage.ChineseSimplified:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
                case SystemLanguage.ChineseTraditional:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
                case SystemLanguage.Thai:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
                default:
                    magic_txt = "Magic Touch x1을 획득 하였습니다.";
                    break;
            }

            // Every case above assigns text, so this check passes on this path.
            if (magic_txt != string.Empty)
            {
                ShowIndicator(magic_txt);
                SoundManager.it.PlaySFX(SoundHelper.sfx_indicator_common);
            }
        }
        else if (result == ShowResult.Skipped)
        {
            // Do not reward the user for skipping the ad.
        }
        else if (result == ShowResult.Failed)
        {
        }
        shop_manager.PurchaseDimmed(false);
        game_manager.action = false;
    }

    public void PurchaseMagicTouch(int count)
    {
        // Unclamped addition; IAPManager passes 5 or 30, and a finished reward ad passes 1.
        _magic_touch_count += count;
        game_manager.SetMagicTouchCount();
    }

    public void PurchaseRemoveAd()
    {
        _remove_ad = true;
        // Saved as the text "true", which bool.Parse in Init reads back.
        ObscuredPrefs.SetString("REMOVE_AD", "true");
        title_manager.btn_no_ads.gameObject.SetActive(false);
        title_manager.img_help.gameObject.SetActive(false);
    }
    
    public void ClearStage(int stage_num)
    {
        _clear_stage_num = stage_num;
        // Saved under CLEAR_STAGE_NUM, which Init reads at startup and OnApplicationFocus compares
        // against State.AD_SHOW_STAGE.
        ObscuredPrefs.SetInt("CLEAR_STAGE_NUM", _clear_stage_num);

        string achievement_id = string.Empty;

        // Achievements exist only for multiples of 9 from 9 to 90; 18 unlocks stage2_climber, 20
        // unlocks none, and the score is reported in every case.
        switch(_clear_stage_num)
        {
            case 9: achievement_id = GPGSIds.achievement_stage1_climber; break;
            case 18: achievement_id = GPGSIds.achievement_stage2_climber; break;
            case 27: achievement_id = GPGSIds.achievement_stage3_climber; break;
            case 36: achievement_id = GPGSIds.achievement_stage4_climber; break;
            case 45: achievement_id = GPGSIds.achievement_stage5_climber; break;
            case 54: achievement_id = GPGSIds.achievement_stage6_climber; break;
            case 63: achievement_id = GPGSIds.achievement_stage7_climber; break;
            case 72: achievement_id = GPGSIds.achievement_stage8_climber; break;
            case 81: achievement_id = GPGSIds.achievement_stage9_climber; break;
            case 90: achievement_id = GPGSIds.achievement_stage10_climber; break;
        }

        if (achievement_id != string.Empty)
        {
            PlayGamesPlatform.Instance.ReportProgress(achievement_id, 100.0f, null);
        }        

        ReportScore(stage_num);
    }

    public void ReportScore(int score)
    {
        // The callback ignores the outcome, so a failed submit is not retried.
        PlayGamesPlatform.Instance.ReportScore(score, GPGSIds.leaderboard_best_climber, (bool success) =>
        {
            if (success)
            {
            }
            else
            {
            }
        });
    }

    public void ShowIndicator(string str)
    {
        // Messages arriving while one is shown are dropped, not queued.
        if (show_indicator == true)
        {
            return;
        }

        VisibleIndicator(true);
        txt_indicator.text = str;
        indicator_obj.SetActive(true);

        // Slides from y 760 to 610 in 0.3 s, waits 2 s, slides back in 0.3 s, then hides and
        // clears the flag, about 2.6 s in all.
        Sequence seq = DOTween.Sequence();
        seq.Append(indicator_obj.transform.DOLocalMoveY(610, 0.3f));
        seq.Append(indicator_obj.transform.DOLocalMoveY(760, 0.3f).OnComplete(() => VisibleIndicator(false)).SetDelay(2.0f));
        seq.Play();
    }

    private void VisibleIndicator(bool show)
    {
        if (show)
        {
            show_indicator = true;
        }
        else
        {
            show_indicator = false;
        }
        // The game object's active state follows the flag, so both change together.
        indicator_obj.SetActive(show);
    }
    
}
