using DG.Tweening;
using UnityEngine;

public class FallDownObj : MonoBehaviour
{
	public void Emite(float End_y)
	{
		base.transform.DOLocalMoveY(End_y, 1f, false).OnComplete(delegate
		{
			base.gameObject.SetActive(false);
		}).SetEase(Ease.OutBounce);
	}
}
