/*
 * Starts a training dialogue matched to the player's class and tracks it in the public inTraining
 * flag. Other use points read that flag to show the stop hint and to call StopTraining. The flag
 * is raised and the optional dummy disabled before the dialogue starts. Every completion callback
 * lowers the flag and enables the dummy again.
 */
using UnityEngine;

public class Dealer : SociableCharacter
{
    [SerializeField] private TrainingDummyDialogue Dummy;
    public bool InShieldTraining => TrainingDialogueController.InShieldTraining;
    public bool inTraining;

    private SociableCharacter[] sociableCharacters;

    protected override void Start()
    {
        base.Start();
        sociableCharacters = FindObjectsOfType<SociableCharacter>();
    }

    protected override string GetActSound()
    {
        return SoundPath.Characters.DealerActionIn;
    }

    public void StartTraining(PlayerStateBehaviour playerStateBehaviour)
    {
        inTraining = true;
        EnableCharacters(false);

        // Cases are tried in order, and any other PlayerStateBehaviour falls through to the
        // recruit dialogue.
        switch (playerStateBehaviour)
        {
            case Miner miner: TrainingDialogueController.StartMinerTrainingDialogue(transform, miner, () => { inTraining = false; EnableCharacters(true); }); break;
            case Warrior warrior: TrainingDialogueController.StartWarriorTrainingDialogue(transform, warrior, () => { inTraining = false; EnableCharacters(true); }); break;
            case Shieldbearer shieldbearer: TrainingDialogueController.StartShieldBearerTrainingDialogue(transform, shieldbearer,() => { inTraining = false; EnableCharacters(true); }); break;
            case Rogue rogue: TrainingDialogueController.StartRogueTrainingDialogue(transform, rogue, () => { inTraining = false; EnableCharacters(true); }); break;
            default: TrainingDialogueController.StartRecruitTrainingDialogue(transform, playerStateBehaviour, () => { inTraining = false; EnableCharacters(true); }); break;
        }
    }

    public void StopTraining() => TrainingDialogueController.StopTrainingDialogue();

    private void EnableCharacters(bool status)
    {
        // Dummy may be left unassigned, in which case only the flag changes.
        if (Dummy != null) Dummy.enabled = status;
    }
}
