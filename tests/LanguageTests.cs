using System.Collections.Generic;
using System.IO;
using System.Linq;
using EngineHost;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A change of language from the settings box: the list, the confirm box, the map loaded again in it.</summary>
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
}
