using EngineHost;
using UnityEngine;
using Xunit;

/// <summary>Characters met in play: a finished task completes its event (EventConfig, through EventCutsceneTrigger),
/// whose cutscene plays after the task's and which meets its character; the characters' panel then names it and its
/// head opens its card (Popup/CharacterInfoBox).</summary>
public class CharacterMeetingTests : LaunchedGame
{
    private static CharacterInfoHeadIcon[] Heads()
    {
        MapPlayer.OpenTaskList();
        Assert.True(InputFeed.Click("toggles/characterInfo"));
        Frames.Run(120);
        return MapUIInfo.Current.transform.Find("MapUICharacterInfo/content/heads").GetComponentsInChildren<CharacterInfoHeadIcon>();
    }

    [Fact]
    public void TheFirstTasksEventMeetsGranWhoseHeadOpensHerCard()
    {
        bool eventPlayed = false;
        QuabeRex.EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, (cutscene, type) => eventPlayed |= cutscene.name == "E_DoorwayMeetC1");
        MapPlayer.DoFirstTask();
        Assert.True(eventPlayed);

        CharacterInfoHeadIcon[] heads = Heads();
        Assert.Equal("Gran", heads[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
        // C2 is met by the door's event, its task not done yet
        Assert.Equal("???", heads[1].GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.True(InputFeed.Click("Gran"));
        Frames.Run(60);
        CharacterInfoPanel card = Object.FindObjectOfType<CharacterInfoPanel>();
        Assert.NotNull(card);
        Assert.Equal("Gran Rose", card.transform.Find("fullName").GetComponent<UnityEngine.UI.Text>().text);
    }
}
