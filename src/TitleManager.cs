/*
 * Exposes the title's no-ads button and help image, and keeps the MainManager reference from Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour
{
    private MainManager main_manager;

    public Button btn_no_ads;
    public Image img_help;

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
    }
}
