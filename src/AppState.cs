/*
 * Enumerates two app states, Main and Playing; Main is zero and so the default.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public enum AppState
{
    Main, Playing
}
