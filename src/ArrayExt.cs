/*
 * Array helpers: two RemoveAt variants that build a new array one element shorter with the item at
 * the index left out, a Sort wrapper and a Contains check. The ref variant swaps the caller's
 * array reference and leaves it as it was on an empty array or out-of-range index. The returning
 * variant returns null in those cases instead.
 */
using System;

/// <summary>
/// Extension Class for Arrays providing a series of useful method.
/// </summary>
public static class ArrayExt
{
    #region ### public methods ###

    /// <summary>
    /// Removes at.
    /// </summary>
    /// <typeparam name="T">Array type</typeparam>
    /// <param name="rSource">Source array.</param>
    /// <param name="rIndex">Index.</param>
    public static void RemoveAt<T>(ref T[] rSource, int rIndex)
    {
        if (rSource.Length == 0)
        {
            return;
        }

        if (rIndex < 0 || rIndex >= rSource.Length)
        {
            return;
        }

        // Copies the part before the index, then the part after it, one slot earlier. For length 5
        // and index 2: source 0..1 goes to dest 0..1, and source 3..4 goes to dest 2..3.
        T[] lDest = new T[rSource.Length - 1];

        if (rIndex > 0)
        {
            Array.Copy(rSource, 0, lDest, 0, rIndex);
        }

        if (rIndex < rSource.Length - 1)
        {
            Array.Copy(rSource, rIndex + 1, lDest, rIndex, rSource.Length - rIndex - 1);
        }

        // Only the caller's variable gets the shorter array; other references to the old array
        // still see every element.
        rSource = lDest;
    }

    public static T[] RemoveAt<T>(T[] rSource, int rIndex)
    {
        int lLength = rSource.Length;

        // Returns null rather than the source array, so callers must check the result.
        if (lLength == 0)
            return null;

        if (rIndex < 0 || rIndex >= lLength)
            return null;

        int lIndex = 0;
        int counter = 0;
        T[] lDest = new T[lLength - 1];
        
        // After the skipped index, counter trails lIndex by one, which closes the gap.
        for (; lIndex < lLength; lIndex++)
        {
            if (lIndex != rIndex)
            {
                lDest[counter] = rSource[lIndex];
                counter++;
            }
        }

        return lDest;
    }
    
    public static void Sort<T>(this T[] rSource, Comparison<T> rComparison)
    {
        // Arrays of length 0 or 1 are already in order, so the Array.Sort call is skipped.
        if (rSource.Length <= 1)
        {
            return;
        }

        Array.Sort(rSource, rComparison);
    }
    
    public static bool Contains<T>(this T[] rArray, T rValue)
    {
        // The comparison uses each element's own Equals, called with rValue as its argument.
        return Array.Exists(rArray, item => item.Equals(rValue));
    }

    #endregion
}
