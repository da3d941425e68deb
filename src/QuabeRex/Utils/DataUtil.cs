/*
 * Static helpers for enums and in-place shuffling. GetEnum looks up an enum name and returns the
 * boxed value or null. ParseEnum converts a string to an enum while ignoring case. The two shuffle
 * methods reorder an inclusive index range of an array or list by swapping each position with a
 * random position at or after it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace QuabeRex.Utils
{
    public class DataUtil
    {
        /// <summary>
        /// 根据名称查找索引转换为枚举类型
        /// </summary>
        /// <param name="type">枚举类型</param>
        /// <param name="value">需要转换的值</param>
        /// <param name="ignoreCase">忽略大小写</param>
        /// <returns>枚举值，未找到时为null</returns>
        public static object GetEnum(System.Type type, string value, bool ignoreCase = false)
        {
            int index = -1;
            string[] spray = Enum.GetNames(type);
            for (int i = 0; i < spray.Length; i++)
            {
                if (ignoreCase)
                {
                    // Both sides are lowercased here, so with ignoreCase a null value throws,
                    // while without it a null value simply matches nothing.
                    if (value.ToLower() == spray[i].ToLower())
                    {
                        index = i;
                        break;
                    }
                }
                else
                {
                    if (value == spray[i])
                    {
                        index = i;
                        break;
                    }
                }
            }
            // A name that is not found returns null, whereas ParseEnum throws in that case.
            if (index >= 0)
                return System.Enum.Parse(type, spray[index]);
            else return null;
        }

        //随机打乱数组
        //begin和end表示数组的起始和结束下标
        public static void ShuffleArray<T>(T[] arr, int begin = 0, int end = 16777215)
        {
            if (arr == null || arr.Length < 2)
                return;
            if (begin >= arr.Length)
                return;
            // An end past the array is clamped to the last index, so with length 5 the default end
            // becomes 4. An end below begin leaves the array unchanged.
            if (end >= arr.Length)
                end = arr.Length - 1;
            for (int i = begin; i <= end; i++)
            {
                // The integer Random.Range excludes its upper bound, so the swap partner lies in i to
                // end.
                int rand = UnityEngine.Random.Range(i, end + 1);
                T temp = arr[i];
                arr[i] = arr[rand];
                arr[rand] = temp;
            }
        }

        //随机打乱列表
        //begin和end表示列表的起始和结束下标
        public static void ShuffleList<T>(List<T> list, int begin = 0, int end = int.MaxValue)
        {
            if (list == null || list.Count < 2)
                return;
            // A begin at or past the count leaves the list untouched. With begin 2 and end 4, only
            // those three elements are reordered.
            if (begin >= list.Count)
                return;
            if (end >= list.Count)
                end = list.Count - 1;
            for (int i = begin; i <= end; i++)
            {
                // The integer Random.Range excludes its upper bound, so the swap partner lies in i to
                // end.
                int rand = UnityEngine.Random.Range(i, end + 1);
                T temp = list[i];
                list[i] = list[rand];
                list[rand] = temp;
            }
        }

        /// <summary>
        /// 解析枚举
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">枚举可转换的字符串值</param>
        /// <returns>枚举</returns>
        public static T ParseEnum<T>(string value)
        {
            // A string that matches no enum name makes Enum.Parse throw instead of returning a
            // default.
            return (T)Enum.Parse(typeof(T), value, true);
        }

    }
}
