using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>The characters' panel (MapUIInfo's characterInfo tab): a head a character of CharacterInfo, each one not
/// met yet shown locked ("???"), whose tap opens no card.</summary>
public class CharacterInfoTests : LaunchedGame
{
    [Fact]
    public void TheCharactersAreListedWithTheirHeadsAndALockedOneOpensNoCard()
    {
        MapPlayer.OpenTaskList();
        Assert.True(InputFeed.Click("toggles/characterInfo"));
        Frames.Run(120);
        CharacterInfoHeadIcon[] heads = MapUIInfo.Current.transform.Find("MapUICharacterInfo/content/heads").GetComponentsInChildren<CharacterInfoHeadIcon>();
        Assert.Equal(2, heads.Length);
        foreach (CharacterInfoHeadIcon head in heads)
        {
            Assert.Equal("???", head.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.NotNull(head.transform.Find("head").GetComponent<UnityEngine.UI.Image>().sprite);
        }

        Assert.True(InputFeed.Click("???"));
        Frames.Run(60);
        Assert.Null(Object.FindObjectOfType<CharacterInfoPanel>());
    }
}
