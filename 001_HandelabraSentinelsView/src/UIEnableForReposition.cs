/*
 * Adds a component whose Start and Update methods do nothing.
 */
using Handelabra;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Handelabra.Sentinels.Engine.Controller;
using UnityEngine;

public class UIEnableForReposition : MonoBehaviour
{
    void Start()
    {
    }
    void Update()
    {
    }
}
