/*
 * Reuses lists: Get hands out a pooled list or a new one, Release clears it and keeps it for the
 * next Get.
 */
using System.Collections.Generic;

public static class ListPool<T>
{
    private static readonly Stack<List<T>> pool = new Stack<List<T>>();

    public static List<T> Get()
    {
        return pool.Count > 0 ? pool.Pop() : new List<T>();
    }

    public static void Release(List<T> list)
    {
        list.Clear();
        pool.Push(list);
    }
}
