/*
 * Shows frames per second and allocated memory on two Text fields, refreshing both about every
 * UpdateInterval seconds. Update counts frames and, once the interval has passed, divides that
 * count by the real time that elapsed. Both labels are taken from string tables built in Start, so
 * a refresh usually reuses an existing string instead of concatenating a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

namespace QuabeRex {
    public class MTCheatBtn : MonoBehaviour {

        [SerializeField]
        private Text _fpsText;
        [SerializeField]
        private Text _memText;

        private float _fLastInterval;
        private int _iFrames = 0;
        /// <summary>
        /// There are 61 entries so that indexes 0 to 60 match the clamp in Update.
        /// </summary>
        private string[] _fpsStrs = new string[61];
        private string[] _memStrs = new string[512];

        public float UpdateInterval = 0.5f;

        private void Start() {
            _fLastInterval = Time.realtimeSinceStartup;
            _iFrames = 0;
            for (int i = 0; i < _fpsStrs.Length; i++) {
                _fpsStrs[i] = "FPS:" + i;
            }
            for (int i = 0; i < _memStrs.Length; i++) {
                _memStrs[i] = "MEM:" + i;
            }
        }
        private int _fFps = 0;
        private int lastFps = -1;
        private int lastMem = -1;
        private void Update() {
            ++_iFrames;

            // realtimeSinceStartup ignores timeScale, so the measurement still works while the
            // game is paused or slowed.
            if (Time.realtimeSinceStartup > _fLastInterval + UpdateInterval) {
                // Example: 31 frames over 0.52 seconds is about 59.6, which rounds to 60.
                _fFps = Mathf.RoundToInt(_iFrames / (Time.realtimeSinceStartup - _fLastInterval));
                if (_fFps > 60) {
                    _fFps = 60;
                }
                _iFrames = 0;
                _fLastInterval = Time.realtimeSinceStartup;

                _fpsText.text = _fpsStrs[_fFps];

                // Integer division gives whole megabytes rounded down; 512 or more falls outside
                // the table and builds a new string instead.
                uint cost = Profiler.GetTotalAllocatedMemory() / 1024 / 1024;
                if (cost < _memStrs.Length) {
                    _memText.text = _memStrs[cost];
                } else {
                    _memText.text = "Mem:" + cost;
                }
            }
        }


    }
}
