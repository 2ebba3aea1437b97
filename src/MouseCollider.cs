/*
 * Drags the gun's MovingCollider sideways while this object is pressed during battle. OnMouseDown
 * stores the offset between collider and pointer so the collider does not jump. Update applies
 * pointer x plus that offset, clamped to 0.245..4.755, until OnMouseUp.
 */
using UnityEngine;

public class MouseCollider : MonoBehaviour
{
    #region private Variables

    private bool isPress;

    Vector2 startPos;
    Vector2 endPos;
    Vector2 mousePosition;
    float offset;
    Transform moveCollider;

    bool isUpPress = true;


    void Start()
    {
        moveCollider = GameController._instance.mapRoot.shootGun.MovingColliderTrans;
    }

    // Update is called once per frame
    void Update()
    {
        if (isPress)
        {
            if (Input.GetMouseButton(0))
            {


                endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
            if (startPos != endPos)
            {
                mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                moveCollider.position = new Vector3(Mathf.Clamp(mousePosition.x + offset, 0.24499989f, 4.755f), moveCollider.position.y, 0);
            }
        }
    }

    #endregion

    private void OnMouseDown()
    {
        if (mGameData.OnBattle)
        {
            startPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // For example, a collider at x 2.5 pressed at x 2.0 gives offset 0.5, so pointer x 3.0
            // puts it at 3.5.
            offset = moveCollider.position.x - startPos.x;

            isPress = true;
            isUpPress = false;
        }
    }
    private void OnMouseUp()
    {
        isPress = false;
        isUpPress = true;
    }
}
