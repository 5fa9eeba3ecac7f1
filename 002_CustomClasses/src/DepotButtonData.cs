/*
 * Holds a button position and soft and hard currency amounts, all of them private.
 */
using UnityEngine;

public struct DepotButtonData
{
    private Vector2 pos;
    private int softCurrency;
    private int hardCurrency;
}
