/*
 * Holds the three text labels for one bundle, which the purchase view fills and copies.
 */
using UnityEngine;

 public sealed class GalaxyCashLabel : MonoBehaviour
 {
     public UILabel currencyType;
     public UILabel price;
     public UILabel quantity;
 }
