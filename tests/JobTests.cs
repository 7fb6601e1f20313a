using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void J1_MainSceneStartsOnSavedProgress()
    {
        PlayerPrefs.DeleteAll();
        ObscuredPrefs.SetInt("CLEAR_STAGE_NUM", 12);
        ObscuredPrefs.SetInt("MAGIC_TOUCH", 4);
        ObscuredPrefs.SetInt("SUPPORT_COUNT", 2);
        ObscuredPrefs.SetString("REMOVE_AD", "true");
        PlayerPrefs.SetInt("MuteBGM", 1);
        PlayerPrefs.SetInt("CONTINUE_COUNT", 3);

        GameScene s = Scenes.Load(fresh: false);

        Assert.Equal(12, s.main.clear_stage_num);
        Assert.Equal("4", s.txt_magic_touch.text);
        Assert.Equal(2, s.main.support_count);
        Assert.Equal(3, s.main.continue_count);
        Assert.True(s.main.on_mute);
        Assert.True(s.main.remove_ad);
        Assert.False(s.title.btn_no_ads.gameObject.activeSelf);
        Assert.False(s.title.img_help.gameObject.activeSelf);
        Assert.False(s.game.gameObject.activeSelf || s.pause.gameObject.activeSelf || s.shop.gameObject.activeSelf);
        Assert.False(s.indicator.activeSelf);
        Assert.Equal(760, s.indicator.transform.localPosition.y);
    }
}
