/*
 * Presses the child "Image/ads" down 10 local units on pointer down and glides it back to its
 * Awake position on release or exit, moving 1.5 units per fixed step. isMove marks a running
 * coroutine, so each new event stops the old one before starting its own.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FreePropButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    Transform adsTrans;
	Vector2 origionVec;
	Coroutine pointDownCorou;
	bool isMove;
    void Awake()
    {
        adsTrans = transform.Find("Image/ads");
		origionVec = adsTrans.localPosition;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
		if (isMove) 
		{
			StopCoroutine(pointDownCorou);
		}
		// The target is taken from the current position, so a press during the return glide lands
		// 10 below wherever the image is, not 10 below the rest point.
		pointDownCorou = StartCoroutine(PointDownMove(new Vector2(adsTrans.localPosition.x, adsTrans.localPosition.y - 10)));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		if (isMove) 
		{
			StopCoroutine(pointDownCorou);
		}
		pointDownCorou = StartCoroutine(PointDownMove(origionVec));
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		if (isMove) 
		{
			StopCoroutine(pointDownCorou);
		}
		pointDownCorou = StartCoroutine(PointDownMove(origionVec));
	}

	IEnumerator PointDownMove(Vector2 newVec)
	{
		isMove = true;
		while (Vector2.Distance(adsTrans.localPosition, newVec) > 0.1f) 
		{
			// MoveTowards never overshoots: going from y 0 to -10 takes seven steps, six of 1.5
			// and a last one of 1.
			adsTrans.localPosition = Vector2.MoveTowards(adsTrans.localPosition, newVec, 1.5f);
			yield return new WaitForFixedUpdate();
		}
		isMove = false;
	}
}
