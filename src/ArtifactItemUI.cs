/*
 * Presents an artifact's name and description, skipping any text field left unassigned, and docks
 * a shop price widget under a price anchor.
 */
using Managers;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;

public class ArtifactItemUI : MonoBehaviour, ISold
{
	[SerializeField]
	protected TMP_Text nameText;

	[SerializeField]
	protected TMP_Text descriptionText;

	[SerializeField]
	private Transform priceParent;
	
	public void SetName(string name)
	{
		if (nameText != null)
		{
			nameText.text = name;
		}
	}

	public void SetDescription(string description)
	{
		if (descriptionText != null)
		{
			descriptionText.text = description;
		}
	}

	public void SetPrise(ShopSlotPrice slotPrice)
	{
		// Setting Transform.parent keeps the widget's world position rather than snapping it to
		// the anchor.
		slotPrice.transform.parent = priceParent;
	}
}
