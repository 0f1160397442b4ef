/*
 * Contract for acting with an actor; HoldedAct does nothing unless overridden.
 */
using UnityEngine;

public interface IActionable
{
    public void Act(GameObject actor);

    public void HoldedAct(GameObject actor)
    {
    }
}
