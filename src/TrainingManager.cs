using UnityEngine;

/// <summary>The training ground's lessons: starting one shows its panel and puts the training dummies in training.</summary>
public class TrainingManager : MonoBehaviour
{
    [SerializeField] private GameObject[] trainingPanels = new GameObject[0];

    public void StartTraining(int index)
    {
        // An index outside the array hides every panel, and the dummies are set to training
        // anyway.
        for (var i = 0; i < trainingPanels.Length; i++)
            trainingPanels[i].SetActive(i == index);

        // FindObjectsOfType returns only active objects, so inactive dummies are left as they are.
        foreach (var dummy in FindObjectsOfType<Dummy>())
            dummy.IsTraining = true;
    }
}
