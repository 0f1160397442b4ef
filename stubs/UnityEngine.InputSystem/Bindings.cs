// Stand-in for Unity's Input System: InputBinding (path, override, display string), InputControlScheme, ReadOnlyArray, and
// InputActionRebindingExtensions (overrides applied, removed, saved and loaded as JSON).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities
{
    /// <summary>
    /// Imitates the Input System's binding data and rebinding extensions. Each binding keeps its
    /// path and override in its action's list; GetBindingIndex and the display strings pick
    /// bindings through Matches, and overrides are saved and loaded as JSON keyed by binding id.
    /// </summary>
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] array;
        public ReadOnlyArray(TValue[] array) { this.array = array; }
        public int Count => array?.Length ?? 0;
        public TValue this[int index] => array != null ? array[index] : throw new ArgumentOutOfRangeException(nameof(index));
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(array ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);
    }
}

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this.path = path; this.action = action; this.groups = groups; this.processors = processors; this.interactions = interactions;
            this.name = name; overridePath = null; id = Guid.Empty; isComposite = false; isPartOfComposite = false;
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string effectivePath => overridePath ?? path;
        public string interactions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        /// <summary>True when every field set on this mask (path, groups, action, id, name) matches the binding.</summary>
        internal bool Matches(InputBinding b) =>
            (path == null || string.Equals(path, b.effectivePath, StringComparison.OrdinalIgnoreCase) || string.Equals(path, b.path, StringComparison.OrdinalIgnoreCase)) &&
            (groups == null || (b.groups ?? "").Split(Separator).Intersect(groups.Split(Separator), StringComparer.OrdinalIgnoreCase).Any()) &&
            (action == null || string.Equals(action, b.action, StringComparison.OrdinalIgnoreCase)) &&
            (id == Guid.Empty || id == b.id) && (name == null || string.Equals(name, b.name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The control part of the effective path in words: "&lt;Keyboard&gt;/leftShift" gives "Left Shift".</summary>
        public string ToDisplayString(DisplayStringOptions options = 0, InputControl control = null)
        {
            // Of the options, only IgnoreBindingOverrides is read, and the control argument is
            // ignored. The text is built by Words from the path alone, so Unity's short names and
            // layout display names never appear: "<Mouse>/leftButton" gives "Left Button" here,
            // where Unity's default would be "LMB".
            var p = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? path : effectivePath;
            if (string.IsNullOrEmpty(p)) return "";
            int slash = p.IndexOf('/');
            return Words(slash >= 0 ? p.Substring(slash + 1) : p.Trim('<', '>'));
        }

        internal static string Words(string control)
        {
            var sb = new StringBuilder();
            foreach (var part in control.Split('/'))
            {
                if (sb.Length > 0) sb.Append(' ');
                for (int i = 0; i < part.Length; i++)
                {
                    char c = part[i];
                    if (i == 0) sb.Append(char.ToUpperInvariant(c));
                    else if (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(part[i - 1]))) sb.Append(' ').Append(c);
                    else sb.Append(c);
                }
            }
            return sb.ToString();
        }

        [Flags]
        public enum DisplayStringOptions { DontUseShortDisplayNames = 1, DontOmitDevice = 2, DontIncludeInteractions = 4, IgnoreBindingOverrides = 8 }

        public bool Equals(InputBinding other) => path == other.path && overridePath == other.overridePath && groups == other.groups &&
                                                  action == other.action && name == other.name && id == other.id;
        public override bool Equals(object obj) => obj is InputBinding b && Equals(b);
        public override int GetHashCode() => (path ?? "").GetHashCode() ^ id.GetHashCode();
        public override string ToString() => $"{action}:{effectivePath}" + (string.IsNullOrEmpty(groups) ? "" : $" [{groups}]");
    }

    [Serializable]
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        private DeviceRequirement[] requirements;

        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            requirements = devices?.ToArray() ?? Array.Empty<DeviceRequirement>();
        }

        public string name { get; }
        public string bindingGroup { get; set; }
        public ReadOnlyArray<DeviceRequirement> deviceRequirements => new ReadOnlyArray<DeviceRequirement>(requirements ?? Array.Empty<DeviceRequirement>());

        public bool Equals(InputControlScheme other) => string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is InputControlScheme s && Equals(s);
        public override int GetHashCode() => (name ?? "").ToLowerInvariant().GetHashCode();
        public override string ToString() => name;

        [Serializable]
        public struct DeviceRequirement
        {
            public string controlPath { get; set; }
            public bool isOptional { get; set; }
            public bool isOR { get; set; }
            public override string ToString() => controlPath + (isOptional ? " (Optional)" : "");
        }
    }

    public static class InputActionRebindingExtensions
    {
        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            var list = action.bindingList;
            for (int i = 0; i < list.Count; i++) if (bindingMask.Equals(list[i]) || (bindingMask.id != Guid.Empty && bindingMask.id == list[i].id)) return i;
            for (int i = 0; i < list.Count; i++) if (bindingMask.Matches(list[i])) return i;
            return -1;
        }

        public static int GetBindingIndex(this InputAction action, string group = null, string path = null) =>
            action.GetBindingIndex(new InputBinding { groups = group, path = path });

        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = 0, string group = null) =>
            action.GetBindingDisplayString(group == null ? (InputBinding?)null : InputBinding.MaskByGroup(group), options);

        /// <summary>The display strings of the bindings (a composite's parts joined by '/'), separated by " | ".</summary>
        private static string GetBindingDisplayString(this InputAction action, InputBinding? mask, InputBinding.DisplayStringOptions options)
        {
            var list = action.bindingList;
            var shown = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].isPartOfComposite) continue;
                if (list[i].isComposite)
                {
                    var parts = new List<string>();
                    for (int j = i + 1; j < list.Count && list[j].isPartOfComposite; j++)
                        if (mask == null || mask.Value.Matches(list[j])) parts.Add(list[j].ToDisplayString(options));
                    if (parts.Count > 0) shown.Add(string.Join("/", parts));
                }
                else if (mask == null || mask.Value.Matches(list[i])) shown.Add(list[i].ToDisplayString(options));
            }
            return string.Join(" | ", shown.Where(s => s.Length > 0));
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            var b = action.bindingList[bindingIndex];
            b.overridePath = path;
            action.SetBinding(bindingIndex, b);
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex) => action.ApplyBindingOverride(bindingIndex, (string)null);

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            for (int i = 0; i < action.bindingList.Count; i++) action.RemoveBindingOverride(i);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var a in actions) a.RemoveAllBindingOverrides();
        }

        /// <summary>The overrides as Unity writes them: {"bindings":[{"action":"Map/Action","id":"…","path":"…","interactions":"","processors":""}]}.</summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new JArray();
            foreach (var a in actions)
                foreach (var b in a.bindingList.Where(b => b.overridePath != null))
                    list.Add(new JObject { ["action"] = a.ToString(), ["id"] = b.id.ToString(), ["path"] = b.overridePath, ["interactions"] = "", ["processors"] = "" });
            return new JObject { ["bindings"] = list }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) actions.RemoveAllBindingOverrides();
            LoadOverrides(actions.ToList(), json);
        }

        private static void LoadOverrides(List<InputAction> actions, string json)
        {
            if (string.IsNullOrEmpty(json)) return;
            foreach (var e in JObject.Parse(json)["bindings"] ?? new JArray())
            {
                Guid.TryParse((string)e["id"], out var id);
                foreach (var a in actions)
                {
                    int i = a.bindingList.FindIndex(b => b.id == id);
                    if (i >= 0) a.ApplyBindingOverride(i, (string)e["path"]);
                }
            }
        }

        /// <summary>An interactive rebinding; the game only holds one, and nothing here starts it.</summary>
        public sealed class RebindingOperation { }
    }
}
