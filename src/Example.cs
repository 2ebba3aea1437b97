/*
 * A MonoBehaviour whose Start runs once and does nothing.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
    void Start()
    {
    }
}
