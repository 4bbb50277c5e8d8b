using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Recap element showing one kind of fish caught and its quantity.
/// </summary>
public class FishRecap : MonoBehaviour
{
    /// <summary>
    /// Reference to the text element showing the quantity of fish.
    /// </summary>
    public TextMeshProUGUI FishQuantity;
    /// <summary>
    /// Time for the recap to appear.
    /// </summary>
    public float AnimationDuration = 1f;

    /// <summary>
    /// Reference to the image showing the fish.
    /// </summary>
    [SerializeField]
    private Image fishImage;
    /// <summary>
    /// Reference to the group fading the whole recap in.
    /// </summary>
    [SerializeField]
    private CanvasGroup group;

    /// <summary>
    /// Show the fish and its quantity, appearing over <see cref="AnimationDuration"/> unless instant.
    /// </summary>
    /// <param name="fish">Sprite of the fish to display.</param>
    /// <param name="fishCount">Quantity of the fish to display.</param>
    /// <param name="instant">Does the object need to be showed instantly ?</param>
    /// <param name="fishRarity">Rarity index of the fish caught, 0 will mean common.</param>
    public void Show(Sprite fish, int fishCount, bool instant, int fishRarity)
    {
        gameObject.SetActive(true);
        fishImage.sprite = fish;
        FishQuantity.text = "x" + fishCount.ToString();
        group.DOKill();
        group.alpha = instant ? 1f : 0f;
        if (!instant)
            group.DOFade(1f, AnimationDuration);
    }
}
