// Stand-in for TypeReferences (ClassTypeReference): a small working replacement. A TypeReference holds a Type,
// kept as its assembly-qualified name so it serializes; it converts to and from System.Type, and two references
// to the same type are equal. [Inherits] is a plain attribute.
using System;

namespace TypeReferences
{
    [Serializable]
    public class TypeReference
    {
        [UnityEngine.SerializeField] private string typeNameAndAssembly;
        [NonSerialized] private Type type;
        [NonSerialized] private string resolvedName;

        public TypeReference() { }
        public TypeReference(Type type, bool suppressLogs = false) => Type = type;

        public Type Type
        {
            get
            {
                if (resolvedName != typeNameAndAssembly)
                {
                    resolvedName = typeNameAndAssembly;
                    type = string.IsNullOrEmpty(typeNameAndAssembly) ? null : Type.GetType(typeNameAndAssembly);
                }
                return type;
            }
            set
            {
                type = value;
                resolvedName = typeNameAndAssembly = value?.AssemblyQualifiedName;
            }
        }

        public static implicit operator Type(TypeReference reference) => reference?.Type;
        public static implicit operator TypeReference(Type type) => new TypeReference(type);

        public override bool Equals(object obj) => obj is TypeReference other && other.Type == Type;
        public override int GetHashCode() => Type?.GetHashCode() ?? 0;
        public override string ToString() => Type?.ToString() ?? "(None)";
    }

    /// <summary>Limits the types a TypeReference field offers to those that derive from BaseType; plain.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InheritsAttribute : Attribute
    {
        public Type BaseType { get; }

        public InheritsAttribute(Type baseType) => BaseType = baseType;
    }
}
