/*
 * Base for player upgrades that pairs fixed settings with savable data. Apply binds the upgrade to
 * a player, and Cancel is an empty hook for subclasses. Dispose releases every subscription that
 * subclasses collect in the shared composite.
 */
using Custom;
using UniRx;
using System;
using Zenject;


namespace Player {
    public abstract class Improvement<TSettings, TData> : IDisposable where TSettings 
                                                                      : ImprovementSettings where 
                                                                      TData 
                                                                      : 
                                                                      ImprovementData {
        public TSettings ImprovementSettings { get; }
        /// <summary>
        /// Settings are fixed at construction, while subclasses may replace the savable data that
        /// GetData hands back for saving.
        /// </summary>
        public TData ImprovementSavableData { get; protected set; }
        protected CompositeDisposable disposable = new CompositeDisposable();
        protected PlayerStateBehaviour player;
        
        public Improvement(TSettings improvementSettings, TData improvementSavableData) {
            ImprovementSettings    = improvementSettings;
            ImprovementSavableData            = improvementSavableData;
        }
        
        /// <summary>
        /// Overrides that use the protected player field depend on this base call to set it.
        /// </summary>
        public virtual void Apply(PlayerStateBehaviour player) {
            this.player = player;
        }
        
        public virtual void Cancel() {
        }

        public TData GetData() =>
            ImprovementSavableData;

        public virtual void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
