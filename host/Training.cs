using System;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The hub's training corner, as its scene holds it: the trainer (Dealer), the training dummy (an enemy the player hits, whose
    /// dialogue starts the class's training), Fisher (who stops it) and the tablet, each a 1 x 1 trigger the player walks onto and
    /// uses; Fisher and the tablet open the found-items window. The location choice stops a training too: its trainer is this one.
    /// </summary>
    public static partial class Scenes
    {
        private static void TrainingCorner(string scene, GameObject context, GameObject opener, Component installer)
        {
            var dealer = (Dealer)CornerObject("Dealer", typeof(Dealer), new Vector3(6f, -3f, 0f));
            var dummy = PlacedEnemy(scene, "Actors.Other.HubTrainingDummy");
            if (dummy == null) return;
            DeathPools(context); // the dummy is an enemy: the blood it bleeds
            dummy.transform.position = new Vector3(3f, -3f, 0f);
            dummy.gameObject.AddComponent<UsableObject>();
            dummy.gameObject.AddComponent<Highlight>();
            var dialogue = dummy.gameObject.AddComponent<TrainingDummyDialogue>();
            Trigger(dummy.gameObject, 1f);
            Set(dialogue, "Trainer", dealer);
            Engine.Load(dummy.gameObject);
            Set(dealer, "Dummy", dialogue);
            Set(CornerObject("Fisher", typeof(Fisher), new Vector3(3f, -6f, 0f)), "Trainer", dealer);
            Set(CornerObject("Tablet", typeof(BeachTablet), new Vector3(6f, -6f, 0f)), "Trainer", dealer);
            if (opener != null) Set(opener.GetComponent<SelectLocationWindowOpener>(), "Trainer", dealer);

            // The found-items window's element prefab (a selectable the window selects, saved active) and its container.
            AsAsset(() =>
            {
                var window = (Component)Get(installer, "foundedItemsWindow");
                var container = new GameObject("Items", typeof(RectTransform));
                container.transform.SetParent(window.transform, false);
                Set(window, "container", container.GetComponent<RectTransform>());
                var element = Engine.Prefab("Founded Item", typeof(RectTransform), typeof(UnityEngine.UI.Button), typeof(UI.Elements.UIFoundedItemElement));
                Set(window, "elementPrefab", Engine.Load(element).GetComponent<UI.Elements.UIFoundedItemElement>());
            });
        }

        /// <summary>The input hints' settings as its editor OnValidate fills them: each control scheme's bindings, each with a blank
        /// hint (the button's name is then its binding's display string).</summary>
        private static void Hints(ScrObj.HintsSettings settings) =>
            typeof(ScrObj.HintsSettings).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(settings, null);

        /// <summary>A character or object of the corner: its class with the usable trigger and highlight it takes.</summary>
        private static Component CornerObject(string name, Type type, Vector3 position)
        {
            var go = new GameObject(name, typeof(UsableObject), typeof(Highlight), type);
            go.transform.position = position;
            Trigger(go, 1f);
            return Engine.Load(go).GetComponent(type);
        }
    }
}
