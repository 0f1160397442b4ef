using UnityEngine;

/// <summary>
/// A state of a <see cref="StateBehaviour"/>'s <see cref="StateMachine"/>: the machine calls OnEnter when it switches to
/// the state, Tick / FixedTick every frame / physics step while it is current, and OnExit when it leaves it.
/// </summary>
public abstract class State
{
    /// <summary>The sprites' colour outside of a tinting state.</summary>
    protected static readonly Color DefaultColor = Color.white;

    /// <summary>
    /// Registration uses this constructor id, not a subclass's override of Id.
    /// </summary>
    private readonly string id;
    private Color stateColor = DefaultColor;

    /// <param name="id">the state's key</param>
    /// <param name="context">the behaviour whose machine runs the state; the state registers in its <see cref="StateBehaviour.States"/>
    /// under its id, where the behaviour trees find it (the subclasses keep what else they need of it)</param>
    protected State(string id, StateBehaviour context)
    {
        this.id = id;
        // With a null context the state is not registered anywhere.
        if (context != null)
            context.States[id] = this;
    }

    /// <summary>The key of the state's transitions in the machine.</summary>
    public virtual string Id => id;

    /// <summary>True while the state's action still runs (a dash, an attack...); a state without one is done at once.</summary>
    public virtual bool IsPerforming => false;

    /// <summary>The tint the state gives the actor's sprites.</summary>
    public virtual Color StateColor
    {
        get => stateColor;
        protected set => stateColor = value;
    }

    public virtual void OnEnter()
    {
    }

    public virtual void Tick()
    {
    }

    public virtual void FixedTick()
    {
    }

    public virtual void OnExit()
    {
    }
}
