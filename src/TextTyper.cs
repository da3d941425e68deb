/*
 * Reveals a UI Text two characters at a time in a coroutine and calls onTypeDone when the full
 * text is shown. For Arabic, the text is right-aligned and each line is revealed from its end, one
 * line after another. For other languages, the wrapped line starts that the text generator
 * computed are turned into explicit newlines first, so that revealing a prefix does not reflow
 * earlier lines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System;


public class TextTyper : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    public Action onTypeDone;

    private string _viewText;
    [SerializeField]
    private float _changeTime = 0.02f;
    void Awake()
    {
        if(_text == null)
        {
            _text = GetComponent<Text>();
        }
    }

    private List<int> GetStartLineIndex()
    {
        List<int> linestartIndexeList = new List<int>();
        // Forces a layout pass so cachedTextGenerator reflects the current text and width before
        // its line starts are read.
        Canvas.ForceUpdateCanvases();
        for (int i = 0; i < _text.cachedTextGenerator.lines.Count; i++)
        {
            int cutendIndex = _text.cachedTextGenerator.lines[i].startCharIdx ;
            linestartIndexeList.Add(cutendIndex);
            Debug.Log(cutendIndex);
        }
        return linestartIndexeList;
    }

    /// <summary>
    /// Only alpha changes, so the text keeps its layout while hidden; ShowText restores full
    /// opacity.
    /// </summary>
    public void HideText()
    {
        Color color = _text.color  ;
        color.a = 0;
        _text.color = color;
    }

    public void ShowText()
    {
        Color color = _text.color  ;
        color.a = 1;
        _text.color = color;
    }

    public void TypeShow()
    {
        ShowText();
        StartCoroutine( UpdateText() );

    }

    public void PrepareTextLeftToRight(List<int> startIndexList )
    {
        StringBuilder sb = new StringBuilder();
        sb.Capacity = _text.text.Length + 20;
        char spliceChar = '\n';
        sb.Append(_text.text);
        // Inserting from the last index back keeps the earlier indices valid. Index 0 is skipped
        // because the first line needs no break. With "abcdef" wrapped at starts 0 and 3, the
        // result is "abc\ndef".
        for (int i = startIndexList.Count - 1; i > 0; i--)
        {
            sb.Insert( startIndexList[i], spliceChar);
        }
        _viewText = sb.ToString();
    }

    IEnumerator UpdateText()
    {  
        int textCharLength = 0;

        if (LangConfig.Current.IsArabic())
        {
            if (_text.alignment != TextAnchor.UpperRight)
            {
                _text.alignment = TextAnchor.UpperRight;
            }
            _viewText = string.Empty;
            string[] textLines = _text.text.Split(new char[] { '\n' });
            for (int i = 0; i < textLines.Length; i++)
            {
                string textLine = textLines[i];
                textCharLength = 0;
                while(true)
                {
                    // Shows the last textCharLength characters, so the line grows from the right.
                    // For a 5-character line the steps show 2, then 4, then the whole line,
                    // because 4 + 2 is not less than 5.
                    if (textCharLength + 2 < textLine.Length)
                    {
                        textCharLength += 2;
                        _text.text = _viewText + textLine.Substring(textLine.Length-textCharLength);
                        yield return new WaitForSeconds(_changeTime);
                    }
                    else
                    {
                        // Finished lines build up in _viewText with newlines between them, so
                        // later lines are drawn beneath the lines already shown.
                        _viewText += textLine;
                        if (i < textLines.Length - 1)
                        {
                            _viewText += "\n";
                        }
                        _text.text = _viewText;
                        break;
                    }
                }
            }
        }
        else
        {
            List<int> startIndexList = GetStartLineIndex();
            PrepareTextLeftToRight(startIndexList);
            while ( true )
            {
                if (textCharLength < _viewText.Length)
                {
                    // The first step shows an empty string, and the count rises by 2 after each
                    // wait; the final assignment below covers an odd length that the loop stops
                    // short of.
                    _text.text = _viewText.Substring(0, textCharLength);
                    Debug.Log(_text.text);
                    yield return new WaitForSeconds(_changeTime);
                    textCharLength += 2;
                }
                else
                {
                    break;
                }
            }
            _text.text = _viewText;
        }
        _viewText = null;
        if(onTypeDone != null)
        {
            onTypeDone();
        }
    }

}
