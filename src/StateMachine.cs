/*
 * A finite state machine whose transitions are predicates evaluated on every Tick. Global
 * transitions are checked before those registered for the current state, and the first one whose
 * predicate passes picks the next state, at random when it has several targets. Transitions are
 * keyed by state Id rather than instance, so state objects sharing an Id share transitions. The
 * current, previous and next states are published as reactive properties for observers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class StateMachine
{
    /// <summary>
    /// Observers of nextState are notified before previousState and currentState change, while the
    /// old state is still current.
    /// </summary>
    public readonly ReactiveProperty<State> currentState = new ReactiveProperty<State>();
    public readonly ReactiveProperty<State> previousState = new ReactiveProperty<State>();
    public readonly ReactiveProperty<State> nextState = new ReactiveProperty<State>();

    /// <summary>
    /// Keyed by State.Id, so a state built anew with the same Id still finds its transitions.
    /// </summary>
    private readonly Dictionary<string, List<Transition>> transitions = new Dictionary<string, List<Transition>>();
    private readonly List<Transition> anyTransitions = new List<Transition>();
    /// <summary>
    /// Starts empty, so until the first SetState only global transitions can fire.
    /// </summary>
    private List<Transition> currentTransitions = new List<Transition>();

    public void Tick()
    {
        var state = GetState();
        // Switching happens before ticking, so a new state is ticked in the same frame it was
        // entered.
        if (state != null) SetState(state);

        currentState.Value?.Tick();
    }
    
    public void FixedTick()
    {
        currentState.Value?.FixedTick();
    }
    
    public void SetState(State state)
    {
        // Compares instances, so entering the current state again does not re-run OnExit and
        // OnEnter.
        if (state == currentState.Value) return;

        nextState.Value = state;
        previousState.Value = currentState.Value;
        
        currentState.Value?.OnExit();
        currentState.Value = state;
        
        // TryGetValue leaves null when the Id has no transitions, hence the empty-list fallback
        // below.
        transitions.TryGetValue(currentState.Value.Id, out currentTransitions);
        if (currentTransitions == null)
        {
            currentTransitions = new List<Transition>(0);
        }

        currentState.Value.OnEnter();
    }

    
    public void AddTransition(State from, State to, Func<bool> predicate, TimeSpan? delay = null, Component disposable = null)
    {
        if (!transitions.TryGetValue(from.Id, out var transitionsList))
        {
            transitionsList = new List<Transition>();
            transitions[from.Id] = transitionsList;
        }

        transitionsList.Add(new Transition(new[] {to}, predicate, delay, disposable));
    }

    public void AddRandomTransition(State from, State[] to, Func<bool> predicate, TimeSpan? delay = null, Component disposable = null)
    {
        if (!transitions.TryGetValue(from.Id, out var transitionsList))
        {
            transitionsList = new List<Transition>();
            transitions[from.Id] = transitionsList;
        }
        
        transitionsList.Add(new Transition(to, predicate, delay, disposable));
    }

    public void AddAnyTransition(State[] to, Func<bool> predicate, TimeSpan? delay = null, Component disposable = null)
    {
        anyTransitions.Add(new Transition(to, predicate, delay, disposable));
    }
    
    
    private State GetState()
    {
        foreach (var transition in anyTransitions)
        {
            // The first global transition that passes wins even if it targets the current state;
            // SetState then ignores it and state-specific transitions are not checked that tick.
            if (!transition.Condition() || transition.To.IsEmpty()) continue;
            //если length = 1, то first()
            return transition.To.Length == 1 ? transition.To.First() : transition.To[Random.Range(0, transition.To.Length)];
        }

        // Runs in registration order, so earlier-added transitions have priority.
        foreach (var transition in currentTransitions)
        {
            if (!transition.Condition() || transition.To.IsEmpty()) continue;
            //если length = 1, то first()
            return transition.To.Length == 1 ? transition.To.First() : transition.To[Random.Range(0, transition.To.Length)];
        }

        return null;
    }

    /// <summary>
    /// A transition with a delay checks its predicate at most once per delay period, e.g. with a
    /// 0.5 second delay and a Tick every frame the predicate runs at 0 s, then not again until
    /// about 0.5 s.
    /// </summary>
    private class Transition
    {
        public State[] To { get; }
        private Func<bool> condition { get; }
        private readonly TimeSpan? delay;

        //необходим для задержки 
        private readonly Subject<bool> updateIsReady;
        //true, если задержка окончена
        private bool isReady = true;

        public Transition(State[] to, Func<bool> condition, TimeSpan? delay, Component disposable = null)
        {
            this.delay = delay;
            this.condition = condition;
            To = to;
                
            if (!delay.HasValue)
                return;
                
            updateIsReady = new Subject<bool>();
            var subscription = updateIsReady.Delay(delay.Value).Subscribe(value => 
                isReady = value
            );
            // Ties the delay subscription's lifetime to the component when one is given.
            if (disposable != null)
                subscription.AddTo(disposable);
        }

        public bool Condition()
        {
            if (delay == null)
            {
                return condition();
            }
            else
            {
                // While waiting, the predicate is not evaluated at all and the transition counts
                // as failed.
                if (!isReady)
                    return false;

                // The cooldown starts whether or not the predicate then passes.
                isReady = false;
                updateIsReady.OnNext(true);
                return condition();
            }
        }
    }
}
