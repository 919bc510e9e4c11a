/*
 * Turns completed-work increments into throttled progress events. AddJobComplete adds each
 * increment to a running total and checks whether the change since the last report reaches the
 * threshold set in the constructor. If it does, it raises ProgressChanged with the percentage done
 * and a remaining-time estimate extrapolated from the time elapsed since StartTime.
 */
using System;
using System.Threading;


namespace CalsaTo.Integrations.OpenCde
{
    internal class ProgressReporter
    {
        public long TotalJobSize
        {
            get => Volatile.Read(ref _totalJobSize);
            private set => Volatile.Write(ref _totalJobSize, value);
        }

        public DateTime StartTime { get; set; } = DateTime.Now;

        public event ProgressChangedEventHandler ProgressChanged;

        private long _totalJobSize = 100;

        /// <summary>
        /// Smallest growth in completed units that triggers a report; zero makes every call report.
        /// </summary>
        private long _jobSizeMinChangeToReport;

        private long _jobCompletedSize = 0;

        /// <summary>
        /// Minus one means nothing has been reported yet, so the first call always reports.
        /// </summary>
        private long _prevJobCompletedSizeReported = -1;

        private readonly TimeSpan _minEstimationTime = new TimeSpan(0, 0, 3);

        public ProgressReporter(long totalJobSize, int percentChange = 0)
        {
            TotalJobSize = totalJobSize;
            SetPercentMinChangeToReport(percentChange);
        }

        private void SetPercentMinChangeToReport(int percentChange)
        {
            if (percentChange < 0 || percentChange > 100)
            {
                throw new ArgumentException("Percent change must be in interval 0..100", nameof(percentChange));
            }
            // Rounds up: total 1000 at 5 percent gives (5000 + 99) / 100 = 50 units; total 10 at 7
            // percent gives 169 / 100 = 1. Reads the field, so TotalJobSize must be set before
            // this runs.
            _jobSizeMinChangeToReport = (_totalJobSize * percentChange + 99) / 100;
        }

        private TimeSpan? CalculateRemainingTime(double elapsedProgressRatio)
        {
            TimeSpan elapsedTimeFromStart = DateTime.Now - StartTime;

            if (elapsedTimeFromStart < _minEstimationTime)
            {
                return null;    // wait until enough info is collected for estimation
            }

            double elapsedTimeTicks = elapsedTimeFromStart.Ticks;

            if (elapsedProgressRatio == 0)
            {
                return null;
            }

            // Scales elapsed time by the ratio of work left to work done: 10 s elapsed at ratio
            // 0.25 gives 10 × 0.75 / 0.25 = 30 s left.
            double totalProgressTimeEstimationTicks = elapsedTimeTicks * (1 - elapsedProgressRatio) / elapsedProgressRatio;

            // A very small ratio can push the estimate past what TimeSpan ticks can hold, so no
            // estimate is given.
            if (totalProgressTimeEstimationTicks > long.MaxValue)
            {
                return null;
            }

            TimeSpan remainingTime = new TimeSpan((long)totalProgressTimeEstimationTicks);

            return remainingTime;
        }

        public void AddJobComplete(long jobCompleteIncrement)
        {
            if (TotalJobSize <= 0)
            {
                throw new InvalidOperationException("TotalJobSize should be positive");
            }

            Interlocked.Add(ref _jobCompletedSize, jobCompleteIncrement);

            long jobCompletedSize = Volatile.Read(ref _jobCompletedSize);

            long prevJobCompletedSizeReported = Volatile.Read(ref _prevJobCompletedSizeReported);

            // The event is skipped only when an earlier report exists, the change is below the
            // threshold, and progress is neither zero nor exactly the total, so start and finish
            // are always reported.
            if (prevJobCompletedSizeReported != -1 &&
                Math.Abs(jobCompletedSize - prevJobCompletedSizeReported) < Volatile.Read(ref _jobSizeMinChangeToReport) &&
                jobCompletedSize != 0 &&
                jobCompletedSize != TotalJobSize)
            {
                return;
            }

            double elapsedProgressRatio = (double)jobCompletedSize / TotalJobSize;

            ReportProgressPercent(elapsedProgressRatio * 100, CalculateRemainingTime(elapsedProgressRatio));

            // The baseline moves only after a report, so small increments add up until they cross
            // the threshold.
            Volatile.Write(ref _prevJobCompletedSizeReported, jobCompletedSize);
        }

        private void ReportProgressPercent(double progressPercentage, TimeSpan? remainingTime)
        {
            // The percentage is truncated to a whole number, so 99.9 arrives as 99.
            ProgressChangedEventArgs eventArgs = new ProgressChangedEventArgs
            {
                ProgressPercentage = (int)progressPercentage,
                RemainingTime = remainingTime
            };

            ProgressChanged?.Invoke(this, eventArgs);
        }
    }
}
