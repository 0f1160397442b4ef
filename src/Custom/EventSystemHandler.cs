/*
 * Keeps UI navigation in step with the player's movement keys. It overrides the WASD bindings of
 * the UI input module's Navigate action with the effective paths of the player's Up, Left, Down
 * and Right actions.
 */
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

namespace Custom
{
    public class EventSystemHandler
    {
        private InputSystemUIInputModule inputSystemUIInputModule = default;

        private const string navigationActionName = "Navigate";

        private const string upString = "<Keyboard>/w";
        private const string leftString = "<Keyboard>/a";
        private const string downString = "<Keyboard>/s";
        private const string rightString = "<Keyboard>/d";

        public EventSystemHandler(InputSystemUIInputModule inputSystemUIInputModule)
        {
            this.inputSystemUIInputModule = inputSystemUIInputModule;
        }

        public void RebindSimilar(PlayerInput playerInput)
        {
            OverrideButton(upString, playerInput.Player.Up.bindings[0].effectivePath);
            OverrideButton(leftString, playerInput.Player.Left.bindings[0].effectivePath);
            OverrideButton(downString, playerInput.Player.Down.bindings[0].effectivePath);
            OverrideButton(rightString, playerInput.Player.Right.bindings[0].effectivePath);
        }

        private void OverrideButton(string path, string newPath)
        {
            var action = inputSystemUIInputModule.actionsAsset.FindAction(navigationActionName);
            // First throws if Navigate has no binding whose path is exactly this string. An
            // override sets the override path and leaves path unchanged, so a repeated
            // RebindSimilar still finds the same binding.
            var bindingMap = action.bindings.First(x => x.path == path);
            var bindingIndex = action.GetBindingIndex(bindingMap);
            action.ApplyBindingOverride(bindingIndex, newPath);
        }
    }
}
