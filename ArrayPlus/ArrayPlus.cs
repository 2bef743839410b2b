/*
 * Static helpers that treat arrays like growable lists; each mutating method takes the array by
 * ref, so callers receive the resized array. Insert and Remove clone the old contents first, then
 * rebuild the resized array from that copy.
 */
using ArrayPlus;
using System;
using System.Collections.Generic;

namespace ArrayPlus
{
    public class ArrayPlus
    {
        public static void Add<T>(ref T[] array, T value)
        {
            int length = array.Length; //要素が0の場合、lengthは0
            Array.Resize(ref array, length + 1); //要素を既存配列に1個追加（要素が0なら要素は0に1を足し1個になる）
            array[length] = value; //要素が0なら最後の要素は[0]になる。
        }

        public static void Insert<T>(ref T[] array, int Index, T value)
        {
            int length = array.Length;
            // Index equal to length appends at the end; larger indices leave the array unchanged.
            if (length < Index)
            {
                return;
            }
            T[] CopyArray = (T[])array.Clone();
            length = length + 1;
            Array.Resize(ref array, length);
            int CopyArrayUpadateIndex = 0;
            // Example: [a,b] with Index 1 and value x gives [a,x,b], because the copy cursor does
            // not advance at the inserted slot.
            for (int i = 0; i < length; i++)
            {
                if (i != Index)
                {
                    array[i] = CopyArray[CopyArrayUpadateIndex];
                    CopyArrayUpadateIndex++;
                }
                else
                {
                    array[i] = value;
                }
            }
        }

        public static void Remove<T>(ref T[] array, int Index)
        {
            int length = array.Length;
            // Unlike Insert, an Index equal to length is ignored here.
            if (length <= Index)
            {
                return;
            }
            T[] CopyArray = (T[])array.Clone();
            Array.Resize(ref array, length - 1); //lengthから-1する。length-1をlengthに上書き
            int arrayindex = 0;
            // Example: [a,b,c] with Index 1 becomes [a,c].
            for (int i = 0; i < length; i++)
            {
                if (i != Index)
                {
                    array[arrayindex] = CopyArray[i];
                    arrayindex++;
                }
            }
        }
        public static int Search<T>(T[] array, T value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                // Only the first match's index is returned.
                if (EqualityComparer<T>.Default.Equals(array[i], value))
                {
                    return i;  // 見つかった場合、そのインデックスを返す
                }
            }
            return -1;  // 見つからなかった場合、-1を返す
        }
    }
}
