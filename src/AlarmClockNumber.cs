/*
 * Displays a one- or two-digit number with three Spine skeletons: dan shows a single digit, while
 * fu1 and fu2 show the tens and ones digits. Only one of these two modes is active at a time,
 * chosen by whether the value is below 10, and each digit is set by skin name. InitNumber must run
 * first to switch off each skeleton's automatic check and set the starting value.
 * PlayCountDownAnim then plays transition clips named from the old and new digits.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections;
using QuabeRex.Utils;
using System.Collections.Generic;

public class AlarmClockNumber : MonoBehaviour
{
    public SkeletonAnimation dan;
    public SkeletonAnimation fu1;
    public SkeletonAnimation fu2;

    public void InitNumber(int number)
    {
        dan.CloseAutoCheck();
        fu1.CloseAutoCheck();
        fu2.CloseAutoCheck();
        SetNumber(number);
    }

    /// <summary>
    /// Runs each skeleton's LateUpdate twice right away instead of waiting for the frame loop.
    /// </summary>
    public void PrepareForMask()
    {
        dan.LateUpdate();
        dan.LateUpdate();
        fu1.LateUpdate();
        fu1.LateUpdate();
        fu2.LateUpdate();
        fu2.LateUpdate();
    }

    void CheckDigitActive(int number)
    {
        if (number < 10)
        {
            if (fu1.gameObject.activeSelf)
            {
                fu1.gameObject.SetActive(false);
            }
            if (fu2.gameObject.activeSelf)
            {
                fu2.gameObject.SetActive(false);
            }
            if (!dan.gameObject.activeSelf)
            {
                dan.gameObject.SetActive(true);
            }
        }
        else
        {
            if (dan.gameObject.activeSelf)
            {
                dan.gameObject.SetActive(false);
            }
            // Only fu1's state is checked, and both two-digit objects are switched on together.
            if (!fu1.gameObject.activeSelf)
            {
                fu1.gameObject.SetActive(true);
                fu2.gameObject.SetActive(true);
            }
        }
    }

    public void SetNumber(int number)
    {
        CheckDigitActive(number);

        if (number < 10)
        {
            dan.Skeleton.SetSkin(number.ToString());
            if (dan.AnimationName != "still")
            {
                dan.AnimationState.SetAnimation(0, "still", false);
            }
        }
        else
        {
            // For 42, fu1 gets skin "4" and fu2 gets skin "2".
            fu1.Skeleton.SetSkin((number / 10).ToString());
            fu2.Skeleton.SetSkin((number % 10).ToString());
            if (fu1.AnimationName != "still")
            {
                fu1.AnimationState.SetAnimation(0, "still", false);
            }
            if (fu2.AnimationName != "still")
            {
                fu2.AnimationState.SetAnimation(0, "still", false);
            }
        }
    }

    public void Hide(float time)
    {
        StartCoroutine(DelayHide(time));
    }

    IEnumerator DelayHide(float time)
    {
        yield return new WaitForSeconds(time);

        fu1.gameObject.SetActive(false);
        dan.gameObject.SetActive(false);
        fu2.gameObject.SetActive(false);
    }

    public void PlayCountDownAnim(int fromNumber, int toNumber)
    {
        CheckDigitActive(toNumber);

        // Clip names are "from_to" per digit. For example, from 12 to 11, fu1 plays "1_1" and fu2
        // plays "2_1".
        int h1 = fromNumber / 10;
        int h2 = fromNumber % 10;
        int l1 = toNumber / 10;
        int l2 = toNumber % 10;

        // Counting down to 9 switches to the single dan skeleton, and its from-digit is set to 10,
        // so going from 10 to 9 plays "10_9".
        if (toNumber == 9)
        {
            h2 = 10;
        }

        if (dan.gameObject.activeSelf)
        {
            dan.AnimationState.SetAnimation(0, h2 + "_" + l2, false);
        }
        if (fu1.gameObject.activeSelf)
        {
            fu1.AnimationState.SetAnimation(0, h1 + "_" + l1, false);
        }
        if (fu2.gameObject.activeSelf)
        {
            fu2.AnimationState.SetAnimation(0, h2 + "_" + l2, false);
        }
    }
}
