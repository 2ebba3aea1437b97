/*
 * A scored square: mScore is its remaining hit points, lowered by OnRaycast with full effects or
 * by OnHitCast silently. At zero or below it hides, marks itself destroyed, adds to the shared
 * score, decrements the remaining-square count and passes its position to OnCreateProp. When no
 * squares remain, it ends the battle and schedules the victory screens. ColorInit applies a hex
 * colour, and ColorChange flashes white and shifts hue as damage accumulates.
 */
using DG.Tweening;
using GameData;
using UnityEngine;

public class ChunkCollider : BaseCollider
{

    public bool isSquare = true;
    [SerializeField]
    private int mScore;
    public int TotalScore;
    private TextMesh uiText;
    private TextMesh scoreText;

    [SerializeField]
    private int DesScore;
    [SerializeField]
    private Color totalColor;


    [SerializeField]
    private string _colorHex = "FFFFFFFF";
    [SerializeField]
    protected ColliderSquareType squareType = ColliderSquareType.Normal;

    /// <summary>
    /// Points each destroyed square adds to gainScore.
    /// </summary>
    int score = 10;
    public bool isDiamond;
    /// <summary>
    /// H is on a 0-359 scale and S, B on 0-255; they are divided down before building the HSBColor.
    /// </summary>
    float H;
    float S = 255;
    float B = 255;
    Color hightColor = Color.white;
    #region public Attribue


    public int Score
    {
        get => mScore;
        set => mScore = value;
    }

    public TextMesh UIText
    {
        get
        {
            if (uiText == null)
            {
                uiText = transform.Find("Text").GetComponent<TextMesh>();
            }
            return uiText;
        }
    }

    public Color TotalColor
    {
        get => totalColor;
    }

    public string ColorHex => _colorHex;

    public ColliderSquareType SquareType => squareType;

    public virtual void Awake()
    {
        mboxCollier = GetComponent<Collider2D>();
        mSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        isDestory = false;
        // Captures the serialized starting score before initChunk changes it.
        TotalScore = Score;
    }

    private void Start()
    {
        // Every square writes its score to shared data, so the last Start to run decides the
        // stored value.
        mGameData.squareScore = mScore;
    }
    #endregion
    public override void HideThisCollider()
    {
        base.HideThisCollider();
    }

    public override void ShowThisCollider()
    {
        base.ShowThisCollider();
    }

    public void ShowSprite()
    {
        mSprite.enabled = true;
    }
    /// <summary>
    /// Leaves sprite and collider alone; ResetChunk re-enables those.
    /// </summary>
    public virtual void initChunk(int score)
    {
        mScore = score;
        isDestory = false;
        isDiamond = false;
    }

    public virtual void ResetChunk()
    {
        mSprite.enabled = true;
        mboxCollier.enabled = true;
    }

    public void ColorInit(string hexColor)
    {
        // Non-Normal squares keep their prefab colour.
        if (squareType != ColliderSquareType.Normal)
            return;

        _colorHex = hexColor;
        mSprite.color = HexColor.HexToColor(hexColor);
        totalColor = mSprite.color;
    }

    /// <summary>
    /// A colour step fires once DesScore reaches 10 and uses H before it is incremented. For
    /// example, DesScore 12 resets to 0 (the extra 2 is dropped) and colours with H 0; H then goes
    /// to 5 and clamps to 277. The sprite shows white and returns to totalColor 0.01 s later.
    /// </summary>
    public void ColorChange()
    {
        if (isDiamond)
        {
            totalColor = new Color(1, 1, 1, 1);
        }
        if (DesScore >= 10 && !isDiamond)
        {

            DesScore = 0;
            totalColor = new HSBColor(H / 359f, S / 255, B / 255).ToColor();
            H += 5;
            H = Mathf.Clamp(H, 277.0f, 353.0f);
            mSprite.color = totalColor;

        }
        
        mSprite.color = hightColor;
        GameController._instance.mLogicScheduler.Schedule(()=>
        {
            mSprite.color = totalColor;
        },0.01f);

    }

    public override void OnRaycast(int atk)
    {
        if (isDestory)
            return;

        // DesScore counts raw damage, overkill included, for ColorChange.
        mScore -= atk;
        DesScore += atk;
        if (mScore <= 0)
        {
            SoundManager.Instance.PlayBrickAudio();
            HideThisCollider();
            isDestory = true;
            // gainScore grows by 10 per kill and the whole of it is added to CurrentScore, so
            // successive kills without a reset add 10, 20, 30 and so on.
            mGameData.gainScore += score;
            mGameData.CurrentScore += mGameData.gainScore;
            mGameData.currentSquareCount--;
            // Last square: OnBattle turns false at once, and the settlement and music panels open
            // 0.5 s later.
            if (mGameData.currentSquareCount <= 0)
            {
                SDKSupervisorDemo._ins.RemoveADS();
                PanelManager.instance.uIBattle.HCTGoMoving(0);
                GameController._instance.mLogicScheduler.Schedule(()=>
                {
                    PanelManager.instance.uIBattle.propGameObj.SetActive(false);
                    SoundManager.Instance.PlayChangePanelAudio("Victory");
                    GameController._instance.mapRoot.shootGun.MovingColliderTrans.gameObject.SetActive(false);
                    GameController._instance.OpenUISettelment();
                    PanelManager.instance.uISettelment.OnHCTweenForSuccess(1);
                    GameController._instance.OpenUIMusic();
                    PanelManager.instance.uISettelment.ShowSuccessPanel();
                    PanelManager.instance.uIMusic.OnHCTweenForMusic(1);
                },0.5f);
                mGameData.OnBattle = false;
            }
            GameController._instance.mapRoot.OnCreateProp(transform.position);
        }
    }

    /// <summary>
    /// Damage with no sound, scoring, square count or prop spawn; at zero or below it only hides
    /// and flags the square.
    /// </summary>
    public void OnHitCast(int atk)
    {
        if (isDestory)
            return;
        mScore -= atk;
        DesScore += atk;
        if (mScore <= 0)
        {
            mSprite.enabled = false;
            mboxCollier.enabled = false;
            isDestory = true;
            HideThisCollider();
        }
    }
}
