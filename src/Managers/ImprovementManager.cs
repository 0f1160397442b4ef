/*
 * Base for managers that keep a player's improvements in an observable collection and apply each
 * one to the player as it is added. Reset undoes and releases every entry before clearing the
 * collection. Save maps each entry to its savable data, and each subclass decides in Load how
 * saved data becomes improvements again.
 */
using System.Linq;
using Custom;
using UniRx;

namespace Managers
{
    public abstract class
        ImprovementManager<TImprovement, TSettings, TData> : System.IDisposable
        where TImprovement : IImprovement<TData>
        where TSettings : ImprovementSettings
        where TData : ImprovementData
    {
        protected PlayerStateBehaviour player;

        public ReactiveCollection<TImprovement> Improvements { get; } = new ReactiveCollection<TImprovement>();

        protected CompositeDisposable disposable = new CompositeDisposable();

        protected ImprovementManager(PlayerStateBehaviour player)
        {
            this.player = player;
        }

        public virtual void Add(TImprovement improvement)
        {
            Improvements.Add(improvement);
            improvement.Apply(player);
        }

        public virtual void Reset()
        {
            // Cancel runs before Dispose, so each improvement takes its effect off the player
            // while it is still intact.
            Improvements.ForEach(improvement =>
            {
                improvement.Cancel();
                improvement.Dispose();
            });
            Improvements.Clear();
        }

        public virtual TData[] Save()
        {
            return Improvements.Select(i => i.SavableData).ToArray();
        }

        public abstract void Load(TData[] savedData);

        public virtual void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
