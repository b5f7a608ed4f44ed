/*
 * A numbered marker stacked vertically by its position. Its first trigger during play awards a
 * star and plays the hide animation. When that animation ends, the item is handed back to
 * GameManager to be rearranged.
 */
using UnityEngine;

public class LineItem : MonoBehaviour
{
    public TextMesh text;
    public int position;

    public SpriteRenderer spriteRenderer;
    public SpriteRenderer starImage;
    public SpriteRenderer starEffectImage;

    public Animator animator;

    bool getStar = false;

    float triggerTime = 0f;

    /// <summary>
    /// Spacing per position step, so position 3 sits at local y = 3 * -800 = -2400.
    /// </summary>
    static float interval = -800f;

    public void SetPosition(int pos)
    {
        position = pos;
        Init();
    }

    void Init()
    {
        text.text = position.ToString();

        transform.localPosition = new Vector3(0f, position * interval, 0f);

        // Resetting the flag lets a reused item award its star again.
        getStar = false;

        text.color = Color.white;

        starImage.color = Color.white;
        starEffectImage.color = Color.white;

        starImage.gameObject.SetActive(true);
        starEffectImage.gameObject.SetActive(false);
    }

    // 애니메이션 이벤트에서 호출됨
    void OnEndHide()
    {
        SingletonBehaviour<GameManager>.Instance.RearrangeLineItem(this);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (SingletonBehaviour<GameManager>.Instance.GetState() != GameManager.State.InGame)
        {
            return;
        }

        // The flag stops later triggers from awarding a second star before the hide finishes.
        if (!getStar)
        {
            triggerTime = Time.time;

            getStar = true;

            animator.SetTrigger("HideLineItem");

            SingletonBehaviour<GameManager>.Instance.AddStar(position);
        }
    }
}
