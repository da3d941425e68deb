/*
 * Drives a download progress bar with a caption. Chunk progress from DownloadProgressHelper goes
 * through Refresh(info), which redraws only when the whole-number percentage of the current chunk
 * changes. Refresh(float) either sets the bar at once or hands the value to Update, which eases
 * toward it with SmoothDamp and disables the component when done. Reset clears the cached info so
 * the next Refresh(info) always redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadProgressBar : MonoBehaviour
{
    [SerializeField] private Text _progressText;
    [SerializeField] private ScaleProgressBar _innerProgressBar;  // 包含进度条 不同颜色的前景图

    private DownloadProgressHelper.ChunkBasedProgressInfo _lastProgressInfo;
    private bool _playAnim;  // 是否播动画

    private float _curValue;
    private float _targetValue;
    private float _curVelocity;

    public void Refresh(DownloadProgressHelper.ChunkBasedProgressInfo progressInfo)
    {
        // Truncated percentages, e.g. 0.456 and 0.459 both give 45, so small changes skip the
        // redraw; after Reset the cached -1 gives -100, which never matches a real value.
        int lastPercentage = (int)(_lastProgressInfo.progressOfCurChunk * 100);
        int curPercentage = (int)(progressInfo.progressOfCurChunk * 100);

        _lastProgressInfo = progressInfo;

        if (lastPercentage != curPercentage)
        {
            // This call overwrites the caption with Loading_Text1, so the chunk caption must be
            // written after it.
            Refresh(progressInfo.progressOfCurChunk, false);
            // The chunk shown is downloadedChunkCount + 1, so the chunk in progress is counted
            // from 1, followed by the total and the current chunk's percentage.
            _progressText.text = string.Format(BuiltinLangConf.GetLangByKey("Loading_Text"), (progressInfo.downloadedChunkCount + 1),progressInfo.totalChunkCount, curPercentage);
        }
    }

    /// <summary>
    /// 刷新进度条
    /// </summary>
    /// <param name="value">进度</param>
    /// <param name="playAnim">动画</param>
    public void Refresh(float value, bool playAnim = false)
    {
        _playAnim = playAnim;

        value = Mathf.Clamp01(value);
        _progressText.text = BuiltinLangConf.GetLangByKey("Loading_Text1");

        // Animation starts only while a previous one is still running, from the bar's current
        // fill; when the bar is at rest the value is applied immediately even if playAnim is true.
        if (Mathf.Abs(_curValue - _targetValue) > float.Epsilon)
        {
            if (_playAnim)
            {
                _curValue = _innerProgressBar.mainImage.fillAmount;
                _targetValue = value;
                enabled = true;
            }
            else
            {
                _curValue = _targetValue = value;
                _innerProgressBar.SetNoAnimProgress(value);
            }
        }
        else
        {
            _curValue = _targetValue = value;
            _innerProgressBar.SetNoAnimProgress(value);
        }
    }

    private void Update()
    {
        // Disabling stops the per-frame calls until Refresh re-enables the component for an
        // animation.
        if (!_playAnim)
        {
            enabled = false;
            return;
        }

        _curValue = Mathf.SmoothDamp(_curValue, _targetValue, ref _curVelocity, 0.2f);  // 平滑阻尼过程
        _curValue = Mathf.Clamp01(_curValue);
        // The eased value is capped at the target; if the target is below the current value, the
        // bar jumps straight down to it.
        _curValue = Mathf.Min(_curValue, _targetValue);
        _innerProgressBar.SetNoAnimProgress(_curValue);

        if (Mathf.Abs(_curValue - _targetValue) <= float.Epsilon)
        {
            _curValue = _targetValue;
            _innerProgressBar.SetNoAnimProgress(_targetValue);
            _playAnim = false;
        }
    }

    public void Reset()
    {
        // Negative values make the next chunk percentage differ from the cached one, forcing a
        // redraw.
        _lastProgressInfo.downloadedChunkCount = -1;
        _lastProgressInfo.progressOfCurChunk = -1;
        _lastProgressInfo.progressOfTotal = -1;

        _curValue = _targetValue = 0;

        if (_progressText != null)
        {
            _progressText.text = string.Empty;
        }

        if (_innerProgressBar != null)
        {
            _innerProgressBar.SetNoAnimProgress(0);
        }

    }
}
