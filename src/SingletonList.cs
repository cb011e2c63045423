/*
 * Keeps one static list of ISingleton instances, with null and duplicate entries rejected on Add.
 * Clear tears them all down by calling Destroy on each entry.
 */
using System;
using System.Collections.Generic;


public class SingletonList
{
    static List<ISingleton> List = new List<ISingleton>();

    public static void Display()
    {
        for (int i = 0; i < SingletonList.List.Count; ++i)
        {
            String nameToPrint = i.ToString("00") + ": " + (SingletonList.List[i] != null ? SingletonList.List[i].ToString() : "null");
        }
    }

    public static void Add(ISingleton i)
    {
        if (i == null)
        {
            return;
        }

        // Contains uses equality, so adding an instance that is already present is a no-op.
        if (SingletonList.List.Contains(i))
        {
            return;
        }

        SingletonList.List.Add(i);
    }

    public static void Remove(ISingleton i)
    {
        if (i == null)
        {
            return;
        }

        SingletonList.List.Remove(i);
    }

    public static void Clear()
    {
        while (SingletonList.List.Count > 0)
        {
            int count = SingletonList.List.Count;

            if (SingletonList.List[0] == null)
            {
                SingletonList.List.RemoveAt(0);
            }
            else
            {
                SingletonList.List[0].Destroy();

                // If Destroy has already shrunk the list, the entry has been removed, so it is not
                // removed a second time. Otherwise it is removed here so the loop always makes
                // progress.
                if (SingletonList.List.Count == count)
                {
                    SingletonList.List.RemoveAt(0);
                }
            }
        }
    }
}
