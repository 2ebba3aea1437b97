// Camera shake component; GameController only holds a reference to it.
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
}
