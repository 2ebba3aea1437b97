// Bezier path component that BaseBall looks up on its object; it has no members.
using UnityEngine;

public class BezierBase : MonoBehaviour
{
}
