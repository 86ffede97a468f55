using System;

namespace Dorrevia.Toolbox.Util.Option
{
    /// <summary>
    /// A value that is either there (Some) or not (None). A plain value converts to Some and
    /// None.Value converts to None, so a method returning Option&lt;T&gt; can return either.
    /// </summary>
    public abstract class Option<T>
    {
        public static implicit operator Option<T>(T value)
        {
            // A null value has nothing to carry, so it becomes None.
            if (value == null)
            {
                return new NoneOf<T>();
            }
            return new Some<T>(value);
        }

        public static implicit operator Option<T>(None none)
        {
            return new NoneOf<T>();
        }

        /// <summary>
        /// Applies map to the content; None stays None.
        /// </summary>
        public abstract Option<TResult> Map<TResult>(Func<T, TResult> map);

        /// <summary>
        /// Applies map to the content and returns its result; None stays None.
        /// </summary>
        public abstract Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map);

        /// <summary>
        /// Returns the content, or whenNone when there is none.
        /// </summary>
        public abstract T Reduce(T whenNone);

        /// <summary>
        /// Returns this option when it has content, otherwise whenNone.
        /// </summary>
        public abstract Option<T> ReduceOptional(Option<T> whenNone);
    }

    public sealed class Some<T> : Option<T>
    {
        private readonly T m_content;

        public Some(T value)
        {
            m_content = value;
        }

        public override Option<TResult> Map<TResult>(Func<T, TResult> map)
        {
            return map(m_content);
        }

        public override Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map)
        {
            return map(m_content);
        }

        public override T Reduce(T whenNone)
        {
            return m_content;
        }

        public override Option<T> ReduceOptional(Option<T> whenNone)
        {
            return this;
        }
    }

    public sealed class NoneOf<T> : Option<T>
    {
        public override Option<TResult> Map<TResult>(Func<T, TResult> map)
        {
            return None.Value;
        }

        public override Option<TResult> MapOptional<TResult>(Func<T, Option<TResult>> map)
        {
            return None.Value;
        }

        public override T Reduce(T whenNone)
        {
            return whenNone;
        }

        public override Option<T> ReduceOptional(Option<T> whenNone)
        {
            return whenNone;
        }
    }

    /// <summary>
    /// The empty value of every Option&lt;T&gt;.
    /// </summary>
    public sealed class None
    {
        public static None Value { get; } = new None();

        private None()
        {
        }
    }

    public static class OptionExtensions
    {
        /// <summary>
        /// Wraps obj in an option that holds it only when condition is true.
        /// </summary>
        public static Option<T> When<T>(this T obj, bool condition)
        {
            if (condition)
            {
                return obj;
            }
            return None.Value;
        }
    }
}
