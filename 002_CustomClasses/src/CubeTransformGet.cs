/*
 * Adjusts two cube transforms in place. Any one that carries a Joint is replaced by whichever of
 * itself or its direct children lies nearest the other transform's position, using positions read
 * before either replacement. Because the distance comparison is strict, the transform itself wins
 * a tie, and so does the earlier of two tied children.
 */
using UnityEngine;

public sealed class CubeTransformGet
{
    public static void GetCorrectTransform(ref Transform a, ref Transform b)
    {
        Vector3 position = a.position;
        Vector3 position2 = b.position;
        if (a.GetComponent<Joint>() != null)
        {
            a = GetClosestChild(a, position2);
        }
        if (b.GetComponent<Joint>() != null)
        {
            b = GetClosestChild(b, position);
        }
    }

    public static Transform GetCorrectChildTransform(Transform cube, Vector3 direction)
    {
        return cube;
    }

    private static Transform GetClosestChild(Transform fromTransform, Vector3 toPosition)
    {
        float num = Vector3.Distance(fromTransform.position, toPosition);
        Transform result = fromTransform;
        foreach (Transform item in fromTransform)
        {
            float num2 = Vector3.Distance(item.position, toPosition);
            if (num2 < num)
            {
                num = num2;
                result = item;
            }
        }
        return result;
    }
}
