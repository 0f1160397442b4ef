// Stand-in for the Input System's touch samples (InputSamples.Drawing, InputSamples.Gestures, InputSamples.UI):
// a pointer input manager whose presses, drags and releases a test or the host feeds through its methods, and a gesture
// controller that turns them into the press, drag, tap, swipe and release events that the game subscribes to.
// Times are the engine's simulated unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InputSamples.Drawing
{
    public struct PointerInput
    {
        public int InputId;
        public Vector2 Position;
    }

    public class PointerInputManager : MonoBehaviour
    {
        public event Action<PointerInput, double> Pressed, Dragged, Released;

        public void Press(Vector2 position, int inputId = 0) => Pressed?.Invoke(Input(inputId, position), Time.realtimeSinceStartupAsDouble);
        public void Drag(Vector2 position, int inputId = 0) => Dragged?.Invoke(Input(inputId, position), Time.realtimeSinceStartupAsDouble);
        public void Release(Vector2 position, int inputId = 0) => Released?.Invoke(Input(inputId, position), Time.realtimeSinceStartupAsDouble);

        private static PointerInput Input(int id, Vector2 position) => new PointerInput { InputId = id, Position = position };
    }
}

namespace InputSamples.Gestures
{
    using InputSamples.Drawing;

    public struct SwipeInput
    {
        public int InputId;
        public Vector2 StartPosition, EndPosition;
    }

    public struct TapInput
    {
        public int InputId;
        public Vector2 PressPosition, ReleasePosition;
    }

    /// <summary>Gestures from a pointer input manager. The first pointer down raises the plain events, a second pointer
    /// down at the same time the "2" ones. A release within maxTapDuration and maxTapDrift of its press is a tap; one
    /// that moved at least minSwipeDistance within maxSwipeDuration is a swipe.</summary>
    public class GestureController
    {
        public float maxTapDuration = 0.2f, maxTapDrift = 5f, maxSwipeDuration = 0.5f, minSwipeDistance = 10f;

        public event Action<SwipeInput> Pressed, Pressed2, Dragged, Dragged2, Swiped, Swiped2;
        public event Action<TapInput> Tapped, Tapped2, Released, Released2;

        private readonly Dictionary<int, (Vector2 position, double time, bool second)> down = new Dictionary<int, (Vector2, double, bool)>();

        public GestureController(PointerInputManager pointer)
        {
            if (pointer == null) return;
            pointer.Pressed += OnPressed;
            pointer.Dragged += OnDragged;
            pointer.Released += OnReleased;
        }

        private SwipeInput Swipe(PointerInput input)
        {
            var start = down[input.InputId];
            return new SwipeInput { InputId = input.InputId, StartPosition = start.position, EndPosition = input.Position };
        }

        private void OnPressed(PointerInput input, double time)
        {
            bool second = down.Count > 0;
            down[input.InputId] = (input.Position, time, second);
            (second ? Pressed2 : Pressed)?.Invoke(Swipe(input));
        }

        private void OnDragged(PointerInput input, double time)
        {
            if (!down.TryGetValue(input.InputId, out var start)) return;
            (start.second ? Dragged2 : Dragged)?.Invoke(Swipe(input));
        }

        private void OnReleased(PointerInput input, double time)
        {
            if (!down.TryGetValue(input.InputId, out var start)) return;
            var swipe = Swipe(input);
            down.Remove(input.InputId);
            var tap = new TapInput { InputId = input.InputId, PressPosition = start.position, ReleasePosition = input.Position };
            float duration = (float)(time - start.time), distance = Vector2.Distance(start.position, input.Position);
            if (duration <= maxTapDuration && distance <= maxTapDrift)
                (start.second ? Tapped2 : Tapped)?.Invoke(tap);
            else if (duration <= maxSwipeDuration && distance >= minSwipeDistance)
                (start.second ? Swiped2 : Swiped)?.Invoke(swipe);
            (start.second ? Released2 : Released)?.Invoke(tap);
        }
    }
}

namespace InputSamples.UI
{
    // Named only in a using: declared empty.
    internal static class NamespaceMarker { }
}
