/*
 * Turns its GameObject off hideTime seconds after every enable, through a by-name Invoke of Hdie.
 */
using UnityEngine;

public class AutoHide : MonoBehaviour {

    public float hideTime = 4;//自动隐藏时间

    private void OnEnable()
    {
        Invoke("Hdie", hideTime);
    }

    private void Hdie() {
        gameObject.SetActive(false);
    }

}
