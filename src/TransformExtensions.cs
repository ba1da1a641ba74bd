/*
 * Extension methods that walk a Transform and all its descendants breadth-first, either to find
 * the first object whose name matches or to set the layer or static flag on the whole tree.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    public enum CompareType
    {
        Equals      = 0,
        Contains,
        StartsWith,
        EndsWith
    };

    /// <summary>
    /// The search starts with i_Parent itself and goes level by level, so the shallowest match wins
    /// and ties go to earlier siblings; it returns null when nothing matches.
    /// </summary>
    public static Transform FindDeepChild(this Transform i_Parent, string i_Name, CompareType i_Compare = CompareType.Equals)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(i_Parent);
        while (queue.Count > 0)
        {
            Transform c = queue.Dequeue();
            switch (i_Compare)
            {
                case CompareType.Equals:
                    // Matching uses the plain string methods, so it is case-sensitive and an empty
                    // i_Name matches any name under Contains, StartsWith and EndsWith.
                    if (c.name.Equals(i_Name))
                        return c;
                    break;
                case CompareType.Contains:
                    if (c.name.Contains(i_Name))
                        return c;
                    break;
                case CompareType.StartsWith:
                    if (c.name.StartsWith(i_Name))
                        return c;
                    break;
                case CompareType.EndsWith:
                    if (c.name.EndsWith(i_Name))
                        return c;
                    break;
            }
            
            for (int i = 0; i < c.childCount; i++)
            {
                queue.Enqueue(c.GetChild(i));
            }
        }

        return null;
    }

    public static void SetLayerRecursive(this Transform i_Obj, string i_Layer)
    {
        // The name is turned into a layer index with LayerMask.NameToLayer, which returns -1 for a
        // name that is not defined.
        SetLayerRecursive(i_Obj, LayerMask.NameToLayer(i_Layer));
    }

    public static void SetLayerRecursive(this Transform i_Obj, int i_Layer)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(i_Obj);
        while (queue.Count > 0)
        {
            Transform transform = queue.Dequeue();
            // Every object in the tree gets the layer, the root included.
            transform.gameObject.layer = i_Layer;

            for (int i = 0; i < transform.childCount; i++)
            {
                queue.Enqueue(transform.GetChild(i));
            }
        }
    }

    public static void SetStaticRecursive(this Transform i_Obj, bool i_Static)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(i_Obj);
        while (queue.Count > 0)
        {
            Transform transform = queue.Dequeue();
            // Sets the static flag on the root and all descendants in the same breadth-first
            // order.
            transform.gameObject.isStatic = i_Static;

            for (int i = 0; i < transform.childCount; i++)
            {
                queue.Enqueue(transform.GetChild(i));
            }
        }
    }
}
