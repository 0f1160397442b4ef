/*
 * Runs a looping day cycle over the injected phase list. Each phase lasts its duration in seconds,
 * OnDayPhaseStart fires at each change, and while enabled, every frame sets the first 2D lightmap
 * preset's darkness colour from the phase's gradient. Phase time is Time.time minus
 * lastPhaseChangeTime; while IsEnabled is false, a per-frame step keeps shifting that timestamp,
 * so the phase clock holds still and later resumes where it stopped.
 */
using System;
using ScrObj;
using UniRx;
using UnityEngine.Rendering.Universal;
using Zenject;

namespace Managers {
    public class DayCycleManager : IDisposable {
        public readonly Subject<DayPhaseSettings> OnDayPhaseStart = new Subject<DayPhaseSettings>();
        private CompositeDisposable disposable = new CompositeDisposable();

        private bool isEnabled;
        /// <summary>
        /// List&lt;T&gt;.Enumerator is a struct, so it must stay in this mutable field for MoveNext
        /// to advance it; changing Phases while the cycle runs makes MoveNext throw.
        /// </summary>
        private System.Collections.Generic.List<DayPhaseSettings>.Enumerator phaseEnumerator;
        private bool isStarted;

        private float lastPhaseChangeTime;
        private float lastCurrentPhaseTime;

        private DayCycleSettings dayCycleSettings;

        public bool IsEnabled {
            get => isEnabled;
            // Disabling saves the elapsed phase time and enabling backdates the timestamp by it.
            // Disabled 4 s into a phase and enabled at time 20, lastPhaseChangeTime becomes 16 and
            // CurrentPhaseTime resumes at 4.
            set {
                if (!value) {
                    lastCurrentPhaseTime = CurrentPhaseTime;
                }

                if (value) {
                    lastPhaseChangeTime = UnityEngine.Time.time - lastCurrentPhaseTime;
                }

                isEnabled = value;
            }
        }

        [Inject]
        private void Init(DayCycleSettings dayCycleSettings) {
            this.dayCycleSettings = dayCycleSettings;
        }

        public DayPhaseSettings CurrentPhase => phaseEnumerator.Current;
        public float CurrentPhaseTime => UnityEngine.Time.time - lastPhaseChangeTime;

        /// <summary>
        /// Sums the durations of the phases before the current one and adds its elapsed time: with
        /// phases of 60, 30 and 90 s, 10 s into the third phase gives 100.
        /// </summary>
        public float CurrentDayTime {
            get {
                float preTime = 0;
                foreach (DayPhaseSettings setting in dayCycleSettings.Phases) {
                    if (setting == phaseEnumerator.Current) {
                        break;
                    }

                    preTime += setting.duration;
                }

                return preTime + CurrentPhaseTime;
            }
        }

        public void StartCycle() {
            if (isStarted) {
                return;
            }

            isStarted = true;

            phaseEnumerator = dayCycleSettings.Phases.GetEnumerator();
            phaseEnumerator.MoveNext();
            OnDayPhaseStart.OnNext(phaseEnumerator.Current);
            lastPhaseChangeTime = UnityEngine.Time.time;

            Observable
                .EveryUpdate()
                .Where(_ => CurrentPhaseTime > phaseEnumerator.Current.duration)
                .RepeatSafe()
                .Subscribe(_ => SetNextPhase())
                .AddTo(disposable);

            Observable
                .EveryUpdate()
                .Subscribe(_ => {
                    if (IsEnabled == false) {
                        lastPhaseChangeTime = UnityEngine.Time.time - lastCurrentPhaseTime;
                        return;
                    }

                    // Evaluated at the elapsed fraction of the phase, so 15 of 60 s gives 0.25.
                    // Gradient alpha is inverted, so 0.8 gives a darkness alpha of 0.2.
                    UnityEngine.Color color = phaseEnumerator.Current.lightingIntensityGradient.Evaluate(CurrentPhaseTime / phaseEnumerator.Current.duration);
                    
                    FunkyCode.LightingManager2D.Get().profile.lightmapPresets.list[0].darknessColor = new(color.r, color.g, color.b, 1f - color.a);
                })
                .AddTo(disposable);
        }

        public void StopCycle() {
            FunkyCode.LightingManager2D.Get().profile.lightmapPresets.list[0].darknessColor = UnityEngine.Color.clear;
            // Clear disposes the frame subscriptions but keeps the container usable, so a later
            // StartCycle restarts from the first phase.
            disposable.Clear();
            isStarted = false;
        }

        public void SetNextPhase() {
            // After the last phase, the enumerator is recreated and wraps to the first.
            if (!phaseEnumerator.MoveNext()) {
                phaseEnumerator = dayCycleSettings.Phases.GetEnumerator();
                phaseEnumerator.MoveNext();
            }

            OnDayPhaseStart.OnNext(phaseEnumerator.Current);
            lastPhaseChangeTime = UnityEngine.Time.time;
        }

        public void Dispose() {
            OnDayPhaseStart?.Dispose();
            phaseEnumerator.Dispose();
            disposable.Dispose();
        }
    }
}
