/*
 * Lets the player carry up to MaxCount traps. Pressing the use input places one from the trap
 * pool, and acting on an IronTrapTaker picks a placed trap back up. The carried amount is a
 * RechargableValue seeded from the saved Counter. Every change to it is written back into Counter,
 * which gates both placing and picking up.
 */
using System;
using Custom.Values;
using Managers;
using Models;
using Player;
using UniRx;
using Zenject;

namespace Buffs
{
	public class TakeTrapBuff : Buff<TakeTrapBuff.Settings, TakeTrapBuff.Data>, IActionableBuff
	{
		public RechargableValue Cooldown => cooldown;

		[Serializable]
		public class Settings : BuffSettings
		{
			public bool IsAutoRechargable;
			public int MaxCount = 5;
		}

		[Serializable]
		public class Data : BuffData
		{
			public float Counter;
		}

		private RechargableValue cooldown;
		private AudioManagerFmod audioManager;

		[Inject] private IronTrap.Pool trapPool;

		public bool IsAutoRechargable => ImprovementSettings.IsAutoRechargable;

		public override string Description => string.Format(GetBuffName(), ImprovementSettings.MaxCount, 30);

		public Subject<Unit> OnApplyed { get; } = new Subject<Unit>();

		public TakeTrapBuff(Settings improvementSettings, Data improvementData,
			AudioManagerFmod audioManager) : base(improvementSettings, improvementData)
		{
			this.audioManager = audioManager;
			// The cooldown value holds the trap count, with MaxCount as its maximum and the saved
			// Counter as its start. All three predicates return true.
			cooldown = new RechargableValue(
				ImprovementSettings.MaxCount,
				ImprovementSavableData.Counter,
				x => true,
				x => true,
				x => true
			);
		}

		protected override void CountChanged()
		{
		}

		public override void Apply(PlayerStateBehaviour player)
		{
			base.Apply(player);
			player.PlayerInputManager.UseItem
				.Where(x => x)
				.Where(_ => ImprovementSavableData.Counter > 0)
				.Subscribe(x =>
				{
					audioManager.Play(new FmodAudioData("SFX/AOE/Forceps/Place", player.transform, null, 0f, true, true));
					OnApplyed.OnNext(Unit.Default);
					trapPool.Spawn(player.gameObject, trapPool);
					cooldown.ChangeAt(-1);
				}).AddTo(disposable);
			cooldown.ObservableValue.Subscribe(x => { ImprovementSavableData.Counter = x; }).AddTo(disposable);
			player.OnObjectAction
				.Where(x => x is IronTrapTaker && ImprovementSavableData.Counter < ImprovementSettings.MaxCount)
				.Select(x => x as IronTrapTaker)
				.Subscribe(taker =>
				{
					cooldown.ChangeAt(1);
					taker.Trap.TakeTrap();
					audioManager.Play(new FmodAudioData("SFX/AOE/Forceps/Take", player.transform, null, 0f, true, true));
				}).AddTo(disposable);
		}
	}
}
