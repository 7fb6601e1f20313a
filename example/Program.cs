// The start: does the engine's part and no more. It builds a scene's objects as the scene file
// would, plays frames, and turns each typed command into the input the engine would deliver or a
// tap on a button that the scene wires to a public method.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameScene
{
    public MainManager main;
    public TitleManager title;
    public GameManager game;
    public PauseManager pause;
    public ShopManager shop;
    public IAPManager iap;
    public Text txt_magic_touch, txt_indicator;
    public GameObject indicator, dimmed;

    /// <summary>Loads "Main" or "Map" and plays the first frame, in which Awake and Start run.</summary>
    public static GameScene Load(string scene_name)
    {
        SceneManager.LoadScene(scene_name);
        GameScene s = new GameScene();
        s.main = Add<MainManager>("MainManager");
        s.title = Add<TitleManager>("Title");
        s.title.btn_no_ads = Add<Button>("BtnNoAds");
        s.title.img_help = Add<Image>("ImgHelp");
        s.game = Add<GameManager>("Game");
        s.txt_magic_touch = Add<Text>("TxtMagicTouch");
        Set(s.game, "txt_magic_touch", s.txt_magic_touch);
        s.pause = Add<PauseManager>("Pause");
        s.shop = Add<ShopManager>("Shop");
        s.dimmed = new GameObject("Dimmed");
        Set(s.shop, "obj_dimmed", s.dimmed);
        s.indicator = new GameObject("Indicator");
        s.txt_indicator = Add<Text>("TxtIndicator");
        Set(s.main, "indicator_obj", s.indicator);
        Set(s.main, "txt_indicator", s.txt_indicator);
        Set(Add<SoundManager>("SoundManager"), "sfx_source", Add<AudioSource>("SfxSource"));
        s.main._camera = Add<Camera>("Main Camera");
        s.main.guide_camera = Add<Camera>("Guide Camera");
        s.main.title_manager = s.title;
        s.main.game_manager = s.game;
        s.main.pause_manager = s.pause;
        s.main.stage_manager = Add<StageManager>("Stage");
        s.main.shop_manager = s.shop;
        // Only the main scene holds the store.
        if (scene_name != "Map")
            s.main.iap_manager = s.iap = Add<IAPManager>("IAPManager");
        Engine.Frame();
        return s;
    }

    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Plays the given seconds of frames at Application.targetFrameRate.</summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < seconds * Application.targetFrameRate; i++)
            Engine.Frame();
    }

    public string Show() =>
        $"magic touch: {txt_magic_touch.text}, cleared stage: {main.clear_stage_num}, support: {main.support_count}, remove ad: {main.remove_ad}\n" +
        $"notice: {(indicator.activeSelf ? "\"" + txt_indicator.text + "\"" : "hidden")} at y {indicator.transform.localPosition.y}\n" +
        $"visible: no-ads button {title.btn_no_ads.gameObject.activeSelf}, help {title.img_help.gameObject.activeSelf}, " +
        $"game {game.gameObject.activeSelf}, pause {pause.gameObject.activeSelf}, shop dim {dimmed.activeSelf}";

    const string Commands = "commands: wait S | focus | back | state TITLE|SHOP|PLAY|FAILED | reward | buy ID | restore | clear N | magic +|- | show";

    /// <summary>Runs one typed command, then plays a frame.</summary>
    public void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "focus": Engine.Focus(false); Engine.Focus(true); break;
            case "back": Engine.Back(); break;
            case "state": main.state = Enum.Parse<CurrentState>(arg, true); break;
            case "reward": main.ShowRewardAd(); break;
            case "buy": iap.BuyProductID(arg); break;
            case "restore": iap.RestorePurchases(); break;
            case "clear": main.ClearStage(int.Parse(arg)); break;
            case "magic" when arg == "+": main.IncreaseMagicTouch(); break;
            case "magic" when arg == "-": main.DecreaseMagicTouch(); break;
            case "show": Console.WriteLine(Show()); break;
            default: Console.WriteLine(Commands); break;
        }
        Engine.Frame();
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        GameScene scene = GameScene.Load(args.Length > 0 ? args[0] : "Main");
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                scene.Run(line);
            }
            catch (Exception e)
            {
                // As the engine's console does, the error is logged and the game goes on.
                Console.WriteLine(e);
            }
        }
    }
}
