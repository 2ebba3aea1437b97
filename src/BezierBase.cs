// Bezier path component that BaseBall looks up on its object; it carries no behaviour here.
using UnityEngine;

public class BezierBase : MonoBehaviour
{
}
