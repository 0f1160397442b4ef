/*
 * Opens an artifact image's description pop-up. It uses lastImageSettings when this object is its
 * parent's first child and the settings captured in Start otherwise, then fills header and text
 * from the artifact image.
 */
using UI.PopUp;
using UnityEngine;
using Zenject;

namespace UI.PopUp.DescriptionPopUps
{
    public class DescriptionPopUpOpenerItem : PopUpOpener
    {
        [SerializeField] private ArtifactImage artifactImage;
        [SerializeField] private PopUpSettings lastImageSettings;
        
        private PopUpSettings oldSettings;

        private void Start()
        {
            oldSettings = popUpSettings;
        }

        public override void Open()
        {
            popUpSettings = transform.parent.GetChild(0) == transform ? lastImageSettings : oldSettings;
            popUpSettings.SettedText = artifactImage.Description;
            popUpSettings.SettedHeaderText = artifactImage.Name;
            base.Open();
        }
    }
}
