// Stand-in for Behavior Designer's runtime (BehaviorDesigner.Runtime): the Behavior / BehaviorTree component, which
// holds whether it runs, and SharedVariable<T> with the Shared* types the game names.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;

        public virtual T Value { get => mValue; set => mValue = value; }

        public override object GetValue() => Value;
        public override void SetValue(object value) => Value = (T)value;
        public override string ToString() => mValue == null ? "(null)" : mValue.ToString();
    }

    public class SharedFloat : SharedVariable<float> { public static implicit operator SharedFloat(float value) => new SharedFloat { Value = value }; }
    public class SharedInt : SharedVariable<int> { public static implicit operator SharedInt(int value) => new SharedInt { Value = value }; }
    public class SharedBool : SharedVariable<bool> { public static implicit operator SharedBool(bool value) => new SharedBool { Value = value }; }
    public class SharedTransform : SharedVariable<Transform> { public static implicit operator SharedTransform(Transform value) => new SharedTransform { Value = value }; }
    public class SharedGameObject : SharedVariable<GameObject> { public static implicit operator SharedGameObject(GameObject value) => new SharedGameObject { Value = value }; }

    /// <summary>A behaviour tree on a GameObject: runs while enabled (StartWhenEnabled).</summary>
    public abstract class Behavior : MonoBehaviour
    {
        public bool StartWhenEnabled = true;

        public TaskStatus ExecutionStatus { get; private set; } = TaskStatus.Inactive;

        protected virtual void OnEnable() { if (StartWhenEnabled) EnableBehavior(); }
        protected virtual void OnDisable() => DisableBehavior(true);

        /// <summary>
        /// Only sets ExecutionStatus to Running; in this stub no task of the tree is started or
        /// ticked, unlike Behavior Designer, where enabling a tree begins running its tasks.
        /// </summary>
        public void EnableBehavior() => ExecutionStatus = TaskStatus.Running;
        /// <summary>
        /// The pause argument is ignored here: pausing and stopping both just set Inactive, while
        /// Behavior Designer keeps a paused tree's state so that it can resume.
        /// </summary>
        public void DisableBehavior(bool pause = false) => ExecutionStatus = TaskStatus.Inactive;
    }

    public class BehaviorTree : Behavior { }
}
