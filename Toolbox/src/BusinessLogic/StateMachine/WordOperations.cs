using System;
using System.Reflection;

namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    /// <summary>
    /// Bitwise operations on control and status words, bit by bit over the shorter of the two
    /// words.
    /// </summary>
    public static class WordOperations
    {
        /// <summary>
        /// New word of the same class holding the same bits.
        /// </summary>
        public static IWord Clone(IWord word)
        {
            if (word == null)
            {
                return null;
            }
            Type type = word.GetType();
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            IWord clone;
            if (ctor != null)
            {
                clone = (IWord)ctor.Invoke(null);
            }
            else
            {
                clone = (IWord)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { (ushort)0 }, null);
            }
            for (int i = 0; i < Math.Min(word.BitCount, clone.BitCount); i++)
            {
                clone[i] = word[i];
            }
            return clone;
        }

        /// <summary>
        /// Clears every bit of target that is not set in mask.
        /// </summary>
        public static void AND(IWord target, IWord mask)
        {
            for (int i = 0; i < Math.Min(target.BitCount, mask.BitCount); i++)
            {
                target[i] = target[i] && mask[i];
            }
        }

        /// <summary>
        /// Sets every bit of target that is set in source.
        /// </summary>
        public static void OR(IWord target, IWord source)
        {
            for (int i = 0; i < Math.Min(target.BitCount, source.BitCount); i++)
            {
                target[i] = target[i] || source[i];
            }
        }
    }
}
