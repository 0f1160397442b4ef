/*
 * Presenter for choosing a blessing. SetBlessings must supply the blessing types before Open,
 * because Open iterates them. Open creates one blessing per configured type, looking up its
 * settings and building it by name through the factory, binds each to the player and hands the
 * array to the window. Apply spends one progress point to add the window's active blessing to the
 * player's blessings manager, starts a save and closes.
 */
using System;
using System.Collections.Generic;
using Architecture;
using Blessings;
using Models;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;

namespace UI.Windows
{
    public class ChooseBlessingPresenter : DataWindowPresenter<ChooseBlessingWindow, PlayerStateBehaviour>
    {
        private BlessingSettingsAsset blessingTypes;
        private BlessingFactory blessingFactory;
        private BlessingStorage blessingStorage;
        private GameManager gameManager;
        private bool isSlotsSelected;

        private ChooseBlessingPresenter(ChooseBlessingWindow window, Modifiers.WindowInputManager windowInput,
            WindowsManager windowsManager, BlessingFactory blessingFactory, BlessingStorage blessingStorage,
            GameManager gameManager) : base(windowInput, window, windowsManager)
        {
            this.blessingFactory = blessingFactory;
            this.blessingStorage = blessingStorage;
            this.gameManager = gameManager;
        }
        
        public override void Open(PlayerStateBehaviour player)
        {
            base.Open(player);

            List<IBlessing> blessings = new List<IBlessing>();
            
            foreach (TypeReference blessingType in blessingTypes.Blessing)
            {
                var settings = blessingStorage.GetSettings(blessingType);
                // The factory is keyed by the name from the storage settings, not by the type.
                IBlessing blessing = blessingFactory.Create(settings.Name);
                blessing.SetPlayer(player);
                blessings.Add(blessing);
            }
            window.SetBlessings(blessings.ToArray());
        }

        public void SetBlessings(BlessingSettingsAsset blessings) =>
             blessingTypes = blessings;

        public override void Apply()
        {
            base.Apply();
            // Needs an active blessing and at least one progress point, e.g. progress 1 becomes 0
            // and the blessing applies, while progress 0 applies nothing; base.Apply runs in
            // either case.
            if (window.ActiveBlessing == null || gameManager.Progress.Value<=0)
                return;
            gameManager.Progress.Value--;
            ApplyBlessing();
            Close();
        }

        private void ApplyBlessing()
        {
            // data is the player passed to Open.
            data.BlessingsManager.Add(window.ActiveBlessing);
            gameManager.SaveAsync();
        }
    }
}
