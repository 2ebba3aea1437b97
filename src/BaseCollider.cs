/*
 * Common base for grid objects. It holds the current cell (pos_x, pos_y) and the starting cell
 * (Totalpos_x, Totalpos_y), and finds its Collider2D and child Sprite renderer on demand. It also
 * shows or hides the collider and sprite together. SetingLocalPosition records both cells, and
 * ReSetingLocalPosition copies the start cell back and moves the transform there. ShowThisCollider
 * clears isDestory, while HideThisCollider leaves it for callers to set.
 */
using UnityEngine;

public class BaseCollider : MonoBehaviour
{


    [SerializeField]
    int pos_x;
    [SerializeField]
    int pos_y;
    [SerializeField]
    int Totalpos_x;
    [SerializeField]
    int Totalpos_y;

    [SerializeField]
    SpriteRenderer spriteRenderer;
    [SerializeField]
    Collider2D boxCollier;
    public bool isDestory;
    #region  Public Attribute


    public int Pos_x
    {
        get => pos_x;
        set => pos_x = value;
    }

    public int Pos_y
    {
        get => pos_y;
        set => pos_y = value;
    }

    public int TotalPos_x
    {
        get => Totalpos_x;
        set => Totalpos_x = value;
    }

    public int TotalPos_y
    {
        get => Totalpos_y;
        set => Totalpos_y = value;
    }

    /// <summary>
    /// The getter finds the child named Sprite on first read; in the setter, that lookup is
    /// overwritten by the assigned value.
    /// </summary>
    public SpriteRenderer mSprite
    {
        get
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
            }
            return spriteRenderer;
        }
        set
        {
            if (spriteRenderer == null)
            {
                spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
            }
            spriteRenderer = value;
        }
    }

    public Collider2D mboxCollier
    {
        get
        {
            if (boxCollier == null)
            {
                boxCollier = GetComponent<Collider2D>();
            }
            return boxCollier;
        }
        set => boxCollier = value;
    }
    #endregion
    private void Awake()
    {
        mboxCollier = GetComponent<Collider2D>();
        mSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
    }
    /// <summary>
    /// Sets current and starting cell alike; for example, (3, 5) makes both (3, 5), so a later
    /// ReSetingLocalPosition returns here.
    /// </summary>
    public void SetingLocalPosition(int local_X, int local_y)
    {
        pos_x = local_X;
        Totalpos_x = local_X;
        pos_y = local_y;
        Totalpos_y = local_y;
    }
    public void ReSetingLocalPosition()
    {
        pos_x = Totalpos_x;
        pos_y = Totalpos_y;
        // One grid cell equals one local unit; z is kept.
        transform.localPosition = new Vector3(pos_x, pos_y, transform.localPosition.z);
    }
    public ColliderType colliderType;
    /// <summary>
    /// The default only logs for squares; subclasses override it to take damage.
    /// </summary>
    public virtual void OnRaycast(int atk)
    {
        if (colliderType == ColliderType.Square)
        {
            Debug.LogError("Work");
        }

    }
    /// <summary>
    /// Casts 10 units straight down against layer 12 only (mask 1 &lt;&lt; 12) and reports whether
    /// the first hit is tagged Fixation; the debug ray stays visible for 3 s.
    /// </summary>
    public bool Judge()
    {
        Ray ray = new Ray(transform.position, -Vector2.up);
        RaycastHit2D hit = Physics2D.Raycast(transform.position, ray.direction, 10, 1 << 12);
        Debug.DrawRay(transform.position, ray.direction, Color.yellow, 3);
        if (hit.collider != null && hit.collider.tag == "Fixation")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses the backing fields directly, so serialization, an Awake or an earlier accessor read
    /// must already have filled them.
    /// </summary>
    public virtual void HideThisCollider()
    {
        boxCollier.enabled = false;
        spriteRenderer.enabled = false;
    }

    public virtual void ShowThisCollider()
    {
        boxCollier.enabled = true;
        spriteRenderer.enabled = true;
        isDestory = false;
    }




}
