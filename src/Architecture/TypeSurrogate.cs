using System;
using System.Runtime.Serialization;

namespace Architecture
{
    /// <summary>
    /// The saves' formatter's surrogate for a Type: written by its assembly-qualified name, read back as the Type, as
    /// Unity's Mono serializes RuntimeType (.NET's BinaryFormatter refuses it).
    /// </summary>
    public class TypeSurrogate : ISerializationSurrogate, ISurrogateSelector
    {
        private ISurrogateSelector next;

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            // Written as TypeName, so reading goes through TypeName.GetRealObject.
            info.SetType(typeof(TypeName));
            info.AddValue("name", ((Type)obj).AssemblyQualifiedName);
        }

        /// <summary>
        /// Returns the Type itself, which the formatter uses in place of obj.
        /// </summary>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) =>
            Type.GetType(info.GetString("name"));

        public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            selector = this;
            // Matches Type and its subclasses, such as the runtime type. Other types go to the
            // chained selector, or get no surrogate when none is chained.
            if (typeof(Type).IsAssignableFrom(type))
                return this;
            return next?.GetSurrogate(type, context, out selector);
        }

        public void ChainSelector(ISurrogateSelector selector) => next = selector;

        public ISurrogateSelector GetNextSelector() => next;

        /// <summary>What the save holds for a Type; the formatter replaces it by the Type when reading.</summary>
        [Serializable]
        private sealed class TypeName : IObjectReference
        {
            private string name;

            public object GetRealObject(StreamingContext context) => Type.GetType(name);
        }
    }
}
