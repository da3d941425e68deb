/*
 * Level reward box that hides the red, yellow and green counters on show. It then reveals each one
 * whose color appears in the level log's juicer counts and rolls it up from zero over rollTime
 * seconds. Its initial wait comes from the serialized waitDelay.
 */
using System.Collections.Generic;
using UnityEngine;

public class JuicerLevelReward : LevelAcitivityRewardBoxBeforeStarAward
{
    public CountingNumber textRed;
    public CountingNumber textYellow;
    public CountingNumber textGreen;

    public float waitDelay = 1.5f;
    public float rollTime = 0.75f;

    protected override void SetInitWaitDelay()
    {
        _waitDelay = waitDelay;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // All three are hidden first, so a color missing from the dictionary, or a null or empty
        // dictionary, leaves its counter hidden.
        textRed.transform.parent.gameObject.SetActive(false);
        textYellow.transform.parent.gameObject.SetActive(false);
        textGreen.transform.parent.gameObject.SetActive(false);

        Dictionary<ElementColor, int> elementsCountByColor = LevelController.Current.levelLog.colorElementCountForJuicer;

        if (elementsCountByColor == null || elementsCountByColor.Count == 0)
            return;

        if (elementsCountByColor.ContainsKey(ElementColor.Red))
        {
            textRed.transform.parent.gameObject.SetActive(true);
            // With defaults, a Red count of 12 rolls from 0 to 12 over 0.75 seconds.
            textRed.ChangeTo(0, elementsCountByColor[ElementColor.Red], rollTime);
        }

        if (elementsCountByColor.ContainsKey(ElementColor.Yellow))
        {
            textYellow.transform.parent.gameObject.SetActive(true);
            textYellow.ChangeTo(0, elementsCountByColor[ElementColor.Yellow], rollTime);
        }

        if (elementsCountByColor.ContainsKey(ElementColor.Green))
        {
            textGreen.transform.parent.gameObject.SetActive(true);
            textGreen.ChangeTo(0, elementsCountByColor[ElementColor.Green], rollTime);
        }
    }
}
