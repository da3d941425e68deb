using System.Collections.Generic;
using System.IO;
using System.Linq;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A change of language from the settings box: the list, the confirm box, the map loaded again in it; the texts
/// that the screens name are in the tables.</summary>
public class LanguageTests : LaunchedGame
{
    private static string SettingsTitle()
    {
        PopupPanelManager.Current.ShowSettingBox();
        Frames.Run(60);
        SettingBox box = Object.FindObjectOfType<SettingBox>();
        string title = box.transform.Find("title").GetComponent<Text>().text;
        box.OnClose();
        Frames.Run(60);
        return title;
    }

    private static void ChooseLanguage(string code)
    {
        PopupPanelManager.Current.ShowSettingBox();
        Frames.Run(60);
        Object.FindObjectOfType<SettingBox>().OnLanguageClick();
        Frames.Run(60);
        Object.FindObjectsOfType<LanguageSettingBoxItem>().First(i => i.langKeyCode == code).OnClick();
        Frames.Run(60);
        Object.FindObjectOfType<LanguageSettingComfirmBox>().OnSure();
        Frames.Run(600);
    }

    [Fact]
    public void FrenchChosenAndConfirmedShowsTheMapInFrenchAndEnglishAgainAfterAChangeBack()
    {
        Assert.Equal(12, LangConfig.ActiveLang.Length);
        ChooseLanguage("fr");
        Assert.Equal("MapScene", Scenes.ActiveName);
        Assert.Equal("fr", LangConfig.Current.CurLangCode);
        Assert.Equal("Paramètres", SettingsTitle());

        ChooseLanguage("en");
        Assert.Equal("en", LangConfig.Current.CurLangCode);
        Assert.Equal("Settings", SettingsTitle());
    }

    [Fact]
    public void EveryOfferedLanguageHasATableWithEveryKeyOfTheEnglishOne()
    {
        string dir = Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath), "Resources");
        Dictionary<string, MTJSONObject> en = MTJSON.Deserialize(File.ReadAllText(Path.Combine(dir, "langConf_en.txt"))).dict;
        List<string> missing = new List<string>();
        foreach (string code in LangConfig.ActiveLang)
        {
            string file = Path.Combine(dir, LangConfig.CONFIG_PREFIX + code + ".txt");
            if (!File.Exists(file))
            {
                missing.Add(code + ": no table");
                continue;
            }
            Dictionary<string, MTJSONObject> table = MTJSON.Deserialize(File.ReadAllText(file)).dict;
            missing.AddRange(en.Keys.Where(k => !table.ContainsKey(k)).Select(k => code + ": " + k));
        }
        Assert.Equal(new string[0], missing.ToArray());
    }

    private static string Shown(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    // The label shows the texts of its keys (as its code joins them), none of them a raw key (a key that no table holds).
    private static void ShowsTextsOf(string path, params string[] keys)
    {
        Assert.Equal(new string[0], keys.Where(k => LangConfig.Current.GetLangByKey(k) == k).ToArray());
        Assert.Equal(string.Join(" ", keys.Select(k => LangConfig.Current.GetLangByKey(k))), Shown(path));
    }

    // The texts that the energy box, a start prop's buy box and level 20's new-booster tip name are in the table.
    [Fact]
    public void TheLivesBoxTheStartPropsBuyBoxAndTheNewBoosterTipShowTheirTexts()
    {
        Assert.True(InputFeed.Click("plusView"));
        Frames.Run(60);
        ShowsTextsOf("EnergyBox/mainContent/titleFull", "energyBox.titleFull");
        Assert.True(InputFeed.Click("EnergyBox/mainContent/closeButton"));
        Frames.Run(60);

        MapPlayer.Cheat("20", "Unlock Level");
        Assert.True(InputFeed.Click("ButtonPlay"));
        Frames.Run(120);
        Object.FindObjectOfType<LevelStart>().props[2].OnClick();
        Frames.Run(60);
        ShowsTextsOf("PropBuyBox/titleText", "startProp.name.ColorBomb");
        ShowsTextsOf("PropBuyBox/buyName", "propBuy.button", "startProp.name.ColorBomb");
        ShowsTextsOf("PropBuyBox/desText", "startProp.des.ColorBomb");
        Assert.True(InputFeed.Click("PropBuyBox/closeButton"));
        Frames.Run(60);
        Assert.True(InputFeed.Click("buttonPlay"));
        Frames.Run(900);
        // the pretzel's two pages, then the broom's tip (its unlock level, 18, passed)
        for (int page = 0; page < 2; page++)
        {
            Assert.True(InputFeed.Click("UseNewPropTipsBox/bg"));
            Frames.Run(60);
        }
        ShowsTextsOf("UseNewPropTipsBox/_dialogContent/_content", "NewBooster1InLevel");
    }

    // Arabic chosen: the labels of keys and the map's lives text are shaped (joined letters, right to left) as the code's
    // own EasyArabicCore does it; the map loaded again leaves no empty toast on it.
    [Fact]
    public void ArabicChosenShowsShapedTextsAndTheMapLoadedAgainNoEmptyToast()
    {
        ChooseLanguage("ar");
        Assert.Equal(EasyAlphabetArabic.EasyArabicCore.CorrectString("الإعدادات", 0, false), SettingsTitle());
        Assert.Equal(EasyAlphabetArabic.EasyArabicCore.CorrectString("ممتلئ", 0, false), Shown("energyPropertyView/heartCoolDown"));
        Assert.Null(Object.FindObjectOfType<PromptInfo>());
    }
}
