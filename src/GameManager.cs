using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : MonoBehaviour
{
    [SerializeField] private Text txt_magic_touch;

    private MainManager main_manager;

    // Set while a reward ad plays, so that returning from it does not open the pause screen.
    public bool action;

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
        txt_magic_touch.text = main_manager.magic_touch_count.ToString();
    }

    /// <summary>
    /// Shows the count and saves it: MainManager.Init reads MAGIC_TOUCH at the next start.
    /// </summary>
    public void SetMagicTouchCount()
    {
        txt_magic_touch.text = main_manager.magic_touch_count.ToString();
        ObscuredPrefs.SetInt("MAGIC_TOUCH", main_manager.magic_touch_count);
    }
}
