/*
 * Declares a component whose Awake has an empty body.
 */
using UnityEngine;

public class LoopManager : MonoBehaviour
{
	private void Awake()
	{
	}
}
