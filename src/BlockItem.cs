/*
 * A tappable block that scores from a combo shared by all blocks, plays a piano note, spawns a
 * score popup and a particle, and tells its BlockSet when it dies. The combo count, note index and
 * last tap time are static, so every block feeds one chain. A tap within 0.5 seconds of the
 * previous tap extends the chain, and a slower tap resets it to zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockItem : MonoBehaviour, IPointerDownHandler
{
    private BlockSet Parent;
    private SpriteRenderer spRenderer;

    /// <summary>
    /// Index of the next piano note; with the static inc it walks back and forth, e.g. with three
    /// sounds it plays 0, 1, 2, 1, 0, 1.
    /// </summary>
    private static int index;
    private static int inc = 1;

    private static float lastTime;
    public static int ComboCnt;
    public static int MaxComboCnt;

    private void Awake()
    {
        spRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only hard hits by the ball spawn a particle, and only at the first contact point.
        if (coll.relativeVelocity.sqrMagnitude > 50 && coll.gameObject.layer == GameManager.BallLayer)
        {
            foreach (var contactPoint2D in coll.contacts)
            {
                var pos = contactPoint2D.point;

                SingletonBehaviour<GameManager>.Instance.ShowCollisionPaticle(pos);
                break;
            }
        }
    }

    /// <summary>
    /// Combo 0 to 5 gives combo+5, 6 to 10 rises by 2 from 12 to 20, 11 to 14 rises by 3 from 23 to
    /// 32, and 15 or more gives 40; e.g. combo 7 gives (7-5)*2+10 = 14.
    /// </summary>
    public static int GetComboScore(int combo)
    {
        if (combo <= 5)
        {
            return combo + 5;
        }
        else if (combo <= 10)
        {
            return (combo - 5) * 2 + 10;
        }
        else if (combo <= 14)
        {
            return (combo - 10) * 3 + 20;
        }

        return 40;
    }

    public void OnPointerDown(PointerEventData evd)
    {
        // A gap of more than half a second restarts both the combo and the note sequence, so the
        // first tap of a chain scores at combo 0, which is 5 points.
        if (lastTime + 0.5f < Time.time)
        {
            index = 0;
            ComboCnt = 0;
        }
        else
        {
            ComboCnt++;

            SingletonBehaviour<GameManager>.Instance.ShowCombo(ComboCnt);
            if (MaxComboCnt < ComboCnt)
            {
                MaxComboCnt = ComboCnt;
            }
        }

        lastTime = Time.time;


        DeadWithEffect(evd.pointerPressRaycast.worldPosition);

        var soundName = string.Format("piano_{0}", index);
        SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, soundName, false);
        // With only one piano sound the index stays at 0.
        if (SingletonBehaviour<TotalManager>.Instance.pianoSoundCnt != 1)
        {
            if (index == SingletonBehaviour<TotalManager>.Instance.pianoSoundCnt - 1) inc = -1;
            if (index == 0) inc = 1;
            index += inc;
        }

        SingletonBehaviour<GameManager>.Instance.UnhideBoost();
    }

    public void SetColor(Color color)
    {
        spRenderer.color = color;
    }

    public void SetColorInEditor(Color color)
    {
        spRenderer = GetComponentInChildren<SpriteRenderer>();
        spRenderer.color = color;
    }

    /// <summary>
    /// Inactive blocks are skipped so that a block already dead does not lower its set's alive
    /// count a second time.
    /// </summary>
    public void DoDeadWithEffect()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        var pos = GetComponent<Rigidbody2D>().worldCenterOfMass;
        DeadWithEffect(pos);
    }

    private void DeadWithEffect(Vector3 deadEffectPos)
    {
        // The score uses ComboCnt as OnPointerDown has just updated it.
        var score = GetComboScore(ComboCnt);
        var worldPos = GetComponent<Rigidbody2D>().worldCenterOfMass;
        var item =
            SingletonBehaviour<ObjectPoolManager>.Instance.SpwanObject<ScoreItem>(
                SingletonBehaviour<GameManager>.Instance.ScoreItemPrefab,
                SingletonBehaviour<GameManager>.Instance.ScoreItemPosition,
                worldPos);


        item.transform.position = worldPos;
        item.transform.SetParent(SingletonBehaviour<GameManager>.Instance.ScoreItemPosition);

        // After parenting under the score container, scale and local z are reset so the popup sits
        // flat on that container's plane.
        item.transform.localScale = Vector3.one;
        var tempPos = item.transform.localPosition;
        tempPos.z = 0;
        item.transform.localPosition = tempPos;

        item.text.text = score.ToString();

        Dead();
        SingletonBehaviour<GameManager>.Instance.AddScore(score);
        SingletonBehaviour<GameManager>.Instance.ShowDestroyPaticle(deadEffectPos, spRenderer.color);
    }

    /// <summary>
    /// Each call lowers the parent's alive count, so it should run once per block.
    /// </summary>
    public void Dead()
    {
        gameObject.SetActive(false);
        Parent.Dead();
    }

    public void SetParent(BlockSet parent)
    {
        Parent = parent;
    }

    public BlockSet GetParent()
    {
        return Parent;
    }
}
