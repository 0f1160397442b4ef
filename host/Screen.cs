using System;
using System.Globalization;
using System.Linq;
using Managers;
using UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Host
{
    /// <summary>
    /// The host's screen: one line of what the screen would show, read from the game's objects: the active scene, the open
    /// windows, the player's class, state, position, health, stamina, coins and experience, amber, reputation, artifacts, a shown achievement popup, the living enemies (class, state, health), a shown dialogue's phrase and the quests shown.
    /// <c>[f 600] scene=BeachLocation windows=[] player=Warrior state=Idle pos=(1.0,2.0) hp=100/100 st=3/3 coins=0 xp=0 enemies=[Boar Walking 30/30]</c>
    /// </summary>
    public static class Screen
    {
        /// <summary>Prints the line when the frame count is a multiple of every (0: never).</summary>
        public static void Show(int every)
        {
            if (every > 0 && Time.frameCount % every == 0) Console.WriteLine(Line());
        }

        public static string Line()
        {
            var windows = UnityEngine.Object.FindObjectsOfType<Window>().Where(w => w.IsOpened).Select(w => w.GetType().Name);
            var enemies = UnityEngine.Object.FindObjectsOfType<EnemyStateBehaviour>()
                .Where(e => !(e.CurrentState?.Value is DeathStateAI) && e.StatsManager != null && e.StatsManager.Health.Value > 0)
                .Select(e => $"{e.GetType().Name} {e.CurrentState?.Value?.Id ?? "-"} {N(e.StatsManager.Health.Value)}/{N(e.StatsManager.Health.MaxValue.Value)}");
            return $"[f {Time.frameCount}] scene={SceneManager.GetActiveScene().name} windows=[{string.Join(", ", windows)}] {Player()} enemies=[{string.Join(", ", enemies)}]{Dialogue()}{Quests()}{Cutscene()}";
        }

        /// <summary>The phrase that a shown dialogue bubble (a character's, the trainer's) writes, when one is shown.</summary>
        private static string Dialogue()
        {
            var shown = UnityEngine.Object.FindObjectsOfType<DialogueUI>().Where(d => d.gameObject.activeInHierarchy)
                .Select(d => ((TMPro.TMP_Text)Scenes.Get(d, "phraseField")).text.Replace("\n", " / "))
                .Concat(UnityEngine.Object.FindObjectsOfType<StoryDialoguesUIView>().Where(d => d.gameObject.activeInHierarchy) // a story dialogue's
                    .Select(d => ((TMPro.TMP_Text)Scenes.Get(d, "phraseField")).text)).ToList();
            return shown.Count == 0 ? "" : $" dialogue=[{string.Join(", ", shown)}]";
        }

        private static string Player()
        {
            // Between a restart's old and new project context there is no player (asking for Instance would make the new one too early).
            var player = ProjectContext.HasInstance ? ProjectContext.Instance.Container.Resolve<PlayersManager>().Player : null;
            if (player == null || player.StatsManagerPlayer == null) return "player=-";
            var stats = player.StatsManagerPlayer;
            var pos = player.transform.position;
            return $"player={player.GetType().Name} state={player.CurrentState?.Value?.Id ?? "-"} pos=({pos.x.ToString("0.0", CultureInfo.InvariantCulture)},{pos.y.ToString("0.0", CultureInfo.InvariantCulture)}) " +
                   $"hp={N(stats.Health.Value)}/{N(stats.Health.MaxValue.Value)} st={N(stats.Stamina.Value)}/{N(stats.Stamina.MaxValue.Value)} coins={stats.Score.Value} xp={UnityEngine.Object.FindObjectOfType<UIManager>()?.CurrentExperiencePoints.Value ?? 0}" + Economy(player);
        }

        /// <summary>The meta-game's part: amber, reputation, the player's artifacts and a shown achievement popup.</summary>
        private static string Economy(PlayerStateBehaviour player) => ProjectContext.Instance.Container.Resolve<Architecture.GameManager>() is var game ? $" amber={game.Progress.Value} rep={game.Exp.Value} artifacts=[{string.Join(", ", player.ArtifactManager.Improvements.Select(a => a.ResourceId))}] popup={UnityEngine.Object.FindObjectsOfType<UI.Elements.UIAchievementPopup>().FirstOrDefault(p => p.gameObject.activeInHierarchy)?.Output?.Id ?? "-"}" : "";

        /// <summary>The quest panel's shown quests (the main one first), by their titles.</summary>
        private static string Quests()
        {
            var shown = UnityEngine.Object.FindObjectsOfType<QuestUIElement>().Where(q => q.gameObject.activeInHierarchy)
                .OrderBy(q => q.transform.parent.name).Select(q => q.GetComponentInChildren<TMPro.TMP_Text>().text);
            return $" quests=[{string.Join(", ", shown)}]";
        }

        /// <summary>The cutscene shown, by its video's name.</summary>
        private static string Cutscene()
        {
            var shown = UnityEngine.Object.FindObjectsOfType<global::Cutscene>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
            return shown == null ? "" : $" cutscene={((UnityEngine.Video.VideoPlayer)Scenes.Get(shown, "player")).clip?.name}";
        }

        private static string N(float v) => v.ToString("0.#", CultureInfo.InvariantCulture);
    }
}
