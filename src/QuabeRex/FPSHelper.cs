using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Measures frame rate in half-second samples. The Cache values cover the whole run; an
    /// event record (a scene's stay, from StartEventRecord to EndEventRecord) counts its own
    /// time, average and slow samples, and EndEventRecord raises EVENT_RECORD_FINISH with the
    /// record's name.
    /// </summary>
    public class FPSHelper : Singleton<FPSHelper>
    {
        public const string EVENT_RECORD_FINISH = "FPSHelper.EVENT_RECORD_FINISH";

        private const float SampleInterval = 0.5f;
        private const float WarnFPS = 20f;
        private const float ErrorFPS = 10f;

        private float _sampleTime;
        private int _sampleFrames;
        private float _totalTime;
        private int _totalFrames;

        private string _eventType;
        private float _eventTime;
        private int _eventFrames;

        public float CacheMinFPS { get; private set; }
        public float CacheMaxFPS { get; private set; }
        public float CacheAverageFPS { get; private set; }

        public int EventWarnFPSCount { get; private set; }
        public int EventErrorFPSCount { get; private set; }

        /// <summary>Seconds the last or current record has run.</summary>
        public float EventTimeCount { get { return _eventTime; } }

        public float EventAverageFPS()
        {
            return _eventTime > 0f ? _eventFrames / _eventTime : 0f;
        }

        /// <summary>Starts a record named eventType, ending any record still running.</summary>
        public void StartEventRecord(string eventType)
        {
            EndEventRecord();
            _eventType = eventType;
            _eventTime = 0f;
            _eventFrames = 0;
            EventWarnFPSCount = 0;
            EventErrorFPSCount = 0;
        }

        public void EndEventRecord()
        {
            if (_eventType == null)
            {
                return;
            }
            string eventType = _eventType;
            _eventType = null;
            EventManager.ExecuteEvent<string>(EVENT_RECORD_FINISH, eventType);
        }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            _sampleTime += dt;
            _sampleFrames++;
            if (_eventType != null)
            {
                _eventTime += dt;
                _eventFrames++;
            }
            if (_sampleTime < SampleInterval)
            {
                return;
            }
            float fps = _sampleFrames / _sampleTime;
            _totalTime += _sampleTime;
            _totalFrames += _sampleFrames;
            _sampleTime = 0f;
            _sampleFrames = 0;

            CacheMinFPS = CacheMaxFPS == 0f ? fps : Mathf.Min(CacheMinFPS, fps);
            CacheMaxFPS = Mathf.Max(CacheMaxFPS, fps);
            CacheAverageFPS = _totalFrames / _totalTime;
            if (_eventType != null)
            {
                if (fps < ErrorFPS)
                {
                    EventErrorFPSCount++;
                }
                else if (fps < WarnFPS)
                {
                    EventWarnFPSCount++;
                }
            }
        }
    }
}
