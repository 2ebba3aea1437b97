/*
 * Turns mouse button 0 into static events while mGameData.OnBattle is true: a press sends the
 * world point under the cursor, and a release sends nothing.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public delegate void InputAction(Vector3 pos);

	public delegate void InputAction2();

	public static event InputAction OnPress;

	public static event InputAction2 OnUnPress;

	private void Update()
	{
		if (mGameData.OnBattle)
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (InputManager.OnPress != null)
				{
					// A z of 10 places the point 10 units in front of Camera.main.
					InputManager.OnPress(Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10f)));
				}
			}
			else if (Input.GetMouseButtonUp(0) && InputManager.OnUnPress != null)
			{
				InputManager.OnUnPress();
			}
		}
	}
}
