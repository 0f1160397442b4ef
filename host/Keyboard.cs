using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Host
{
    /// <summary>
    /// The host's keyboard, mouse and pad: plays a script of what a player does, one line each, at the frame it names,
    /// through the game's own PlayerInput actions (StandIn.Input) and UI events (StandIn.Ui):
    /// <c>120 Player/Right 1</c> (hold), <c>160 Player/Right 0</c> (release), <c>200 Player/Attack press</c> (held for one
    /// frame), <c>10 Player/Direction 1,0</c> (a vector), <c>30 click savesWindow/SaveSlot[1]/Button</c> (a live object by
    /// the end of its hierarchy path, or by name; [i] picks the i-th of the same name), <c>0 class Archer</c> (the class a new
    /// game starts with, the players' settings' default). Lines starting with # are comments.
    /// </summary>
    public sealed class Keyboard
    {
        private readonly List<(int frame, int line, string what, string value)> lines;
        private readonly List<InputAction> pressed = new List<InputAction>();
        private int next;

        private Keyboard(List<(int, int, string, string)> lines) => this.lines = lines;

        public static Keyboard Read(string path) => Parse(File.ReadAllLines(path), path);

        public static Keyboard Parse(IEnumerable<string> script, string source = "input")
        {
            var lines = new List<(int, int, string, string)>();
            int n = 0;
            foreach (var text in script)
            {
                n++;
                var parts = text.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
                if (parts.Length < 3 || !int.TryParse(parts[0], out var frame))
                    throw new FormatException($"{source}:{n}: expected 'FRAME Map/Action VALUE', 'FRAME click|select PATH' or 'FRAME move DIRECTION', got '{text}'");
                lines.Add((frame, n, parts[1], parts[2].Trim()));
            }
            return new Keyboard(lines.OrderBy(l => l.Item1).ToList());
        }

        /// <summary>Before the given frame runs: releases the presses of the frame before, then acts the lines due.</summary>
        public void Act(int frame)
        {
            pressed.ForEach(a => StandIn.Input.Release(a));
            pressed.Clear();
            for (; next < lines.Count && lines[next].frame <= frame; next++)
            {
                var (_, line, what, value) = lines[next];
                if (what == "click" || what == "select")
                {
                    var target = Find(value);
                    if (target == null) Console.WriteLine($"input {line}: no live object {value}");
                    else if (what == "click") Ui.Click(target);
                    else Ui.Select(target);
                    continue;
                }
                if (what == "move") // an arrow key on the UI: a navigation move from the selected object
                {
                    if (Enum.TryParse<UnityEngine.EventSystems.MoveDirection>(value, true, out var direction)) Ui.Move(direction);
                    else Console.WriteLine($"input {line}: no direction {value}");
                    continue;
                }
                if (what == "class")
                {
                    // The players' settings asset's default class, as the editor would set it before a new game starts.
                    var settings = ProjectContext.Instance.Container.Resolve<Player.PlayersSettings>();
                    var player = settings.AvailablePlayers.FirstOrDefault(p => p.GetType().Name == value);
                    if (player == null) Console.WriteLine($"input {line}: no class {value}");
                    else settings.ChangeDefaultPlayer(player);
                    continue;
                }
                var action = ProjectContext.Instance.Container.Resolve<PlayerInput>().FindAction(what);
                if (action == null) Console.WriteLine($"input {line}: no action {what}");
                else if (value == "press") { StandIn.Input.Press(action); pressed.Add(action); }
                else if (value.Contains(",")) StandIn.Input.SetValue(action, new Vector2(Number(value.Split(',')[0]), Number(value.Split(',')[1])));
                else StandIn.Input.SetValue(action, Number(value));
            }
        }

        private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>The first object active in the hierarchy whose path from the root ends with the given one; a name matches with or without "(Clone)".</summary>
        private static GameObject Find(string path)
        {
            var segments = path.Split('/');
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .FirstOrDefault(go => go.activeInHierarchy && Ends(go.transform, segments, segments.Length - 1));
        }

        private static bool Ends(Transform t, string[] segments, int i)
        {
            if (i < 0) return true;
            if (t == null) return false;
            var segment = segments[i];
            int index = 0, bracket = segment.IndexOf('[');
            if (bracket > 0) (index, segment) = (int.Parse(segment.Substring(bracket + 1).TrimEnd(']')), segment.Substring(0, bracket));
            bool Named(Transform x) => string.Equals(x.name, segment, StringComparison.OrdinalIgnoreCase) ||
                                       string.Equals(x.name, segment + "(Clone)", StringComparison.OrdinalIgnoreCase);
            var siblings = t.parent == null ? new List<Transform> { t } : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).ToList();
            return Named(t) && siblings.Where(Named).ElementAtOrDefault(index) == t && Ends(t.parent, segments, i - 1);
        }
    }
}
