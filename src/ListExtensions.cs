using System.Collections.Generic;
using UnityEngine;

// Namespaces some scripts import; the extension below lives in the global namespace so every file
// sees it.
namespace Standard.Util.Collections { }
namespace MathBuster2.VME { }

public static class ListExtensions
{
    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random, so a seed repeats it.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
