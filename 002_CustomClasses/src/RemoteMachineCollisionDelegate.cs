/*
 * Collision callback carrying the updater, the velocity and its normalized form, the magnitude, a
 * timestamp and a raycast hit.
 */
using UnityEngine;

internal delegate void RemoteMachineCollisionDelegate(IMachineUpdater updater, Vector3 velocity, Vector3 velocityNormalized, float magnitude, float timestamp, RaycastHit hitInfo);
