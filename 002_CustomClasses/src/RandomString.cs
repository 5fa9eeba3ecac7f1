/*
 * On Start, shows one random entry of randomStrings in this object's UILabel.
 */
using System;

public class RandomString : UnityEngine.MonoBehaviour
{
    public string[] randomStrings;

    private UILabel label;

    private void Start()
    {
        // Integer Range excludes its upper bound, so index runs from 0 to Length - 1.
        int index = UnityEngine.Random.Range(0, randomStrings.Length);
        label = GetComponent<UILabel>();
        if (label != null && randomStrings.Length > 0)
        {
            label.text = randomStrings[index];
        }
    }
}
