/*
 * Enumerates three loading states; None is zero, so an unset field reads as None.
 */
using UnityEngine;
using UnityEngine.Networking;

public enum AssetBundleState
{
    None,
    Loading,
    Loaded
}
