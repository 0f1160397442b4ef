// Stand-in for Behavior Designer's task API (BehaviorDesigner.Runtime.Tasks, .ObjectDrawers): Task, Action and
// Conditional with their lifecycle members, TaskStatus, and the attributes as plain types. The trees are editor data
// that this project doesn't hold, so nothing runs a task here unless a test sets its Owner and calls it.
using System;
using System.Collections;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        private Behavior owner;
        protected GameObject gameObject;
        protected Transform transform;

        /// <summary>The tree that runs the task; setting it gives the task its gameObject and transform.</summary>
        public Behavior Owner
        {
            get => owner;
            set { owner = value; gameObject = value != null ? value.gameObject : null; transform = value != null ? value.transform : null; }
        }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
        public virtual string OnDrawNodeText() => string.Empty;
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public string Category { get; }
        public TaskCategoryAttribute(string category) => Category = category;
    }
}

namespace BehaviorDesigner.Runtime.ObjectDrawers
{
    /// <summary>Draws a string field as a dropdown of the named static list's entries (editor only); plain.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ListToDropdownAttribute : Attribute
    {
        public Type Type { get; }
        public string ListName { get; }
        public ListToDropdownAttribute(Type type, string listName) { Type = type; ListName = listName; }
    }
}
