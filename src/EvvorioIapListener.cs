/*
 * Empty component that SDKReceiver_IOS_Evvorio.Start adds to its own object when it is absent.
 */
using UnityEngine;

public class EvvorioIapListener : MonoBehaviour
{
}
