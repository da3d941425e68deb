/*
 * Checks whether two arrays hold the same elements, ignoring order.
 */
using System;
using System.Collections.Generic;

public static class ArrayCompareUtil<T>
{
    private static HashSet<T> _tempSet = new HashSet<T>();
    public static bool CompareContent(T[] arr1, T[] arr2)
    {
        if (arr1 == null || arr2 == null) return false;
        if (arr1.Length != arr2.Length) return false;
        _tempSet.Clear();
        for (int i = 0; i < arr1.Length; i++)
        {
            _tempSet.Add(arr1[i]);
        }
        // Only membership is tested, so {1,1,2} and {1,2,2} compare equal: they have the same
        // length and each element is present.
        for (int i = 0; i < arr2.Length; i++)
        {
            if (!_tempSet.Contains(arr2[i]))
            {
                return false;
            }
        }
        return true;
    }
}
