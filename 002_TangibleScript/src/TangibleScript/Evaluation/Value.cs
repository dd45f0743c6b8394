using System;

namespace TangibleScript.Evaluation
{
    /// <summary>
    /// What the evaluator computes: an int, a bool, a TangibleObject, or nothing (Void, the result
    /// of a statement). Two values are equal when their contents are.
    /// </summary>
    public sealed class Value
    {
        public static readonly Value Void = new Value(null);

        private readonly object _content;

        public Value(object content)
        {
            _content = content;
        }

        public bool Is<T>()
        {
            return _content is T;
        }

        /// <summary>
        /// Throws InvalidCastException when the content is not a T; the visitor turns that into
        /// its TypeError or RuntimeError.
        /// </summary>
        public T As<T>()
        {
            if (_content is T content)
                return content;
            throw new InvalidCastException("Expected a value of type " + typeof(T).Name + " but got " +
                                           (_content == null ? "nothing" : _content.GetType().Name));
        }

        public override bool Equals(object obj)
        {
            return obj is Value other && Equals(_content, other._content);
        }

        public override int GetHashCode()
        {
            return _content == null ? 0 : _content.GetHashCode();
        }
    }
}
