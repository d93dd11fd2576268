/*
 * Linear search that returns the first index, counting from 0, whose element the predicate
 * accepts, or -1 if none does, as with an empty array.
 */
using System;

namespace Fensavex.Framework.Core
{
    public class ArrayHelper
    {
        public static int FindIndex<T>(T[] array, Predicate<T> predicate)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (predicate(array[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
