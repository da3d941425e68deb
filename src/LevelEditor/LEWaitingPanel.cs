/*
 * Reference-counted waiting overlay: each Show is meant to be matched by a Hide; only a Show at a
 * count of zero or below resets and brings it to the front, and only a Hide that takes the count
 * to zero or below hides it. While active, Update cycles the tips text through zero to three dots,
 * one step per 0.3 seconds. The progress setters format a text in parentheses and reveal the
 * progress label, which each fresh Show hides again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LEWaitingPanel : MonoBehaviour
    {
        private static LEWaitingPanel _current = null;

        public Text textTips;
        public Text textProgress;

        /// <summary>
        /// Awake's Hide takes it from 0 to -1, which Show treats like 0.
        /// </summary>
        private int _showCount;
        private float _passedTime = 0f;

        public static LEWaitingPanel current { get { return _current; } }

        private void Awake()
        {
            _current = this;
            this.Hide();
        }

        private void OnDestroy()
        {
            _current = null;
        }

        private void Update()
        {
            this._passedTime += Time.deltaTime;
            // Keeps the elapsed time within one 1.2-second cycle: 1.25 wraps to 0.05.
            this._passedTime %= 1.2f;

            if (this._passedTime <= 0.3)
            {
                this.textTips.text = "WAITING   ";
            }
            else if (this._passedTime <= 0.6)
            {
                this.textTips.text = "WAITING.  ";
            }
            else if (this._passedTime <= 0.9)
            {
                this.textTips.text = "WAITING.. ";
            }
            else
            {
                this.textTips.text = "WAITING...";
            }
        }

        public void Show()
        {
            if (this._showCount <= 0)
            {
                this._showCount = 1;
                this._passedTime = 0f;
                this.textProgress.gameObject.SetActive(false);
                this.gameObject.SetActive(true);
                this.transform.SetAsLastSibling();
            }
            else
            {
                this._showCount++;
            }
        }

        public void Hide()
        {
            this._showCount--;
            if (this._showCount <= 0)
            {
                this.gameObject.SetActive(false);
                this.transform.SetAsFirstSibling();
            }
        }

        public void SetProgressText(string text)
        {
            this.textProgress.text = "(" + text + ")";
            if (this.textProgress.gameObject.activeSelf == false)
            {
                this.textProgress.gameObject.SetActive(true);
            }
        }

        public void SetProgressPercent(float percent, int nDP)
        {
            // nDP is the number of decimals: 42.567 with 1 gives "(42.6%)".
            this.SetProgressText(percent.ToString("F" + nDP) + "%");
        }

        public void SetProgressNumber(int value, int total)
        {
            // 10 of 25 shows "(10/25)".
            this.SetProgressText(value + "/" + total);
        }
    }
}
