/*
 * Tweens the object down to a local Y over one second with a bouncing ease, then deactivates it.
 */
using DG.Tweening;
using UnityEngine;

public class FallDownObj : MonoBehaviour
{
	public void Emite(float End_y)
	{
		transform.DOLocalMoveY(End_y, 1f, false).OnComplete(delegate
		{
			gameObject.SetActive(false);
		}).SetEase(Ease.OutBounce);
	}
}
