/*
 * Builds a catalogue with one element per artifact held by the resources manager, and shows the
 * name and buff text of whichever element is selected. Opening the window refreshes each element's
 * found flag from the game manager's found items and moves selection onto the first element.
 * Closing clears the selection.
 */
using Architecture;
using static Artifact;
using Buffs;
using Lean.Localization;
using Managers;
using Models.Memento;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI.Elements;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.Windows
{
    public class FoundedItemsWindow : Window
    {
        [SerializeField] private UIFoundedItemElement elementPrefab;
        [SerializeField] private RectTransform container;
        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private TextMeshProUGUI itemDescription;
        [SerializeField, LeanTranslationName] private string foundThisItemLocalizationKey;

        /// <summary>
        /// Shown as the name of an item that has not been found yet.
        /// </summary>
        private const string NotFoundedDescription = "???";

        private List<UIFoundedItemElement> elements = new List<UIFoundedItemElement>();
        private ResourcesManager resourceManager;
        private GameManager gameManager;
        private IInstantiator instantiator;
        private Factory artifactFactory;

        [Inject]
        private void Init
        (
            ResourcesManager resourceManager,
            GameManager gameManager,
            IInstantiator instantiator,
            Factory artifactFactory
        )
        {
            this.resourceManager = resourceManager;
            this.gameManager = gameManager;
            this.instantiator = instantiator;
            this.artifactFactory = artifactFactory;
        }

        public override void Awake()
        {
            base.Awake();

            foreach (var artifact in resourceManager.Artifacts)
            {
                // Elements are spawned through the Zenject instantiator, so their own injected
                // dependencies are filled in.
                var element = instantiator.InstantiatePrefabForComponent<UIFoundedItemElement>(elementPrefab, container);
                element.Init(artifact.Value.Id, artifact.Value);
                elements.Add(element);

                element.GetComponent<Selectable>().OnSelectAsObservable().Subscribe(_ =>
                {
                    // A fresh artifact is created on every selection only to read its buffs. Each
                    // description is followed by a space, so two buffs "A" and "B" give "A B ".
                    var buffs = artifactFactory.Create(artifact.Value).Buffs;
                    string description = "";
                    buffs.ForEach(x => description += $"{x.Description} ");
                    // An item that has not been found shows the localized hint and the placeholder
                    // name instead of its real text.
                    itemDescription.text = element.IsFounded ? description : LeanLocalization.GetTranslationText(foundThisItemLocalizationKey); 
                    itemName.text = element.IsFounded ? element.ArtifactSettings.Name : NotFoundedDescription;
                }).AddTo(this);
            }
        }

        public override void Open()
        {
            base.Open();
            // First throws if the resources manager held no artifacts, because no elements exist
            // then.
            EventSystem.current.SetSelectedGameObject(elements.First().gameObject);
            // An element counts as found when any found-item record has an ItemId equal to the
            // element's Id.
            elements.ForEach(x => x.SetFounded(gameManager.FoundedItems.Any(y => y.ItemId == x.Id)));
            EventSystem.current.SetSelectedGameObject(elements.First().gameObject);
        }

        public override void Close()
        {
            base.Close();
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
} 
