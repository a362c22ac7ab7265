using System;
using AlreNor.Services.DevTools;

namespace AlreNor.Tools.Class
{
    /// <summary>
    /// Retries a failed load after a delay that doubles with each failure in a row: 1 s, 2 s, 4 s...
    /// The retry gets the number of failures so far.
    /// </summary>
    public class ExponentialBackOff
    {
        private readonly Action<int> _retry;
        private int _failures;
        private Sequence _pending;

        public ExponentialBackOff(Action<int> retry)
        {
            _retry = retry;
        }

        public void Failed()
        {
            _failures++;
            int failures = _failures;
            _pending = Sequence.Create()
                .AddRealTimeDelay((float)Math.Pow(2, failures - 1))
                .AddAction(() => _retry(failures))
                .Run();
        }

        public void Succeded()
        {
            Reset();
        }

        /// <summary>Cancels a planned retry; the next failure waits the shortest delay again.</summary>
        public void Reset()
        {
            _failures = 0;
            if (_pending != null && _pending.IsRunning)
                _pending.StopNow();
        }
    }
}
