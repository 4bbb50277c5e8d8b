using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;
using DG.Tweening;

/// <summary>
/// Class that manage all the UI in the game. All static link to UI object must be hold in this class. (Except special local popup etc)
/// </summary>
public class UIManager : SingletonMB<UIManager>
{
    /// <summary>
    /// Colors to switch to when it's a different time of the day. This must be in order dawn, day, sunset, night.
    /// </summary>
    public Color[] DaytimeColors;

    /// <summary>
    /// Reference to text element refreciting the current amount of money the player have.
    /// </summary>
    [SerializeField]
    [Space]
    private TextMeshProUGUI moneyTextMesh;
    /// <summary>
    /// Reference to the upgrade buttons parent.
    /// </summary>
    [SerializeField]
    private CanvasGroup buttonsGroup;

    /// <summary>
    /// Reference to button that increment LineLength.
    /// </summary>
    [SerializeField]
    private Button lineLengthButton;
    /// <summary>
    /// Reference to button that increment LineStrenght.
    /// </summary>
    [SerializeField]
    private Button lineStrengthButton;
    /// <summary>
    /// Reference to button that add bait.
    /// </summary>
    [SerializeField]
    private Button baitButton;
    /// <summary>
    /// Reference to button that increment the money earned while the player is not playing.
    /// </summary>
    [SerializeField]
    private Button idleButton;

    /// <summary>
    /// Reference to the parent element of the push bar during a fight with a fish.
    /// </summary>
    [Header("Perfect")]
    public CanvasGroup PerfectGroup;
    /// <summary>
    /// Reference for the area in which the perfect indicator can move to define if a click is perfect.
    /// </summary>
    public RectTransform PerfectBar;
    /// <summary>
    /// Reference to the perfect bar indicator.
    /// </summary>
    public RectTransform PerfectIndicator;
    /// <summary>
    /// Direction in which the <see cref="PerfectIndicator"/> move.
    /// </summary>
    public Image.FillMethod PerfectDir;
    /// <summary>
    /// The origin of the indicator's movement.
    /// </summary>
    public Image.Origin360 PerfectOrigin;
    /// <summary>
    /// Reference to the object holding the rating <see cref="Ratings"/> text element.
    /// </summary>
    public TextMeshProUGUI PerfectRating;

    /// <summary>
    /// Values to show to the player dependant on the score he have made in <see cref="PerfectRating"/>.
    /// This list must be ordered from worst to best, so the [0] index is the lowest rating.
    /// </summary>
    public string[] Ratings = new string[] { string.Empty, "Nice!", "Perfect!!" };

    /// <summary>
    ///  <see cref="PerfectIndicator"/> holder offset, <see cref="PerfectBar"/> origin is (0, 0, 0) so this offset is define by this.
    /// </summary>
    private Vector2 indicatorInitialOffset;
    /// <summary>
    /// <see cref="PerfectIndicator"/>'s holder initial rotation, updated respect to <see cref="PerfectOrigin"/>.
    /// </summary>
    private Quaternion indicatorInitialRot;
    private ParticleSystem perfectRatingParticles;

    /// <summary>
    /// Prefab of the recap element used to show the fish caught.
    /// </summary>
    [SerializeField]
    [Header("Recap")]
    private FishRecap recapPrefab;
    /// <summary>
    /// Reference object parent holding all the currently showed <see cref="FishRecap"/>.
    /// </summary>
    [SerializeField]
    private CanvasGroup recapParent;
    /// <summary>
    /// The max amount of <see cref="FishRecap"/> show to the player at once.
    /// </summary>
    [SerializeField]
    private int maxRecaps;
    /// <summary>
    /// Reference to the base reward for catching all the fish.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI rewardMoney;
    /// <summary>
    /// Reference to the text element showing the rating message when catching all the fish.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI ratingText;
    /// <summary>
    /// Reference to the particle system played when catching rare fish.
    /// </summary>
    [SerializeField]
    private ParticleSystem[] rarityParticles;
    /// <summary>
    /// Objects holding all the buttons for getting the rewards.
    /// </summary>
    [SerializeField]
    private CanvasGroup collectButtons;
    /// <summary>
    /// Reference button to show a rewarded video to multiply rewarded money.
    /// </summary>
    [SerializeField]
    private Button rewardedAdButton;
    /// <summary>
    /// Reference to the particles shown when doubling the rewards.
    /// </summary>
    [SerializeField]
    public ParticleSystem doubleRewardParticles;

    /// <summary>
    /// Object holding all UI element from showing the offline earnings.
    /// </summary>
    [SerializeField]
    [Header("Offline Earnings")]
    private CanvasGroup offlineEarningsPopup;
    /// <summary>
    /// Reference to the text element to show the amount of money earned while the player is not playing.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI offlineEarningsText;
    /// <summary>
    /// Reference to button that show a rewarded video to multiply offline money.
    /// </summary>
    [SerializeField]
    private Button doubleOfflineEarnings;

    /// <summary>
    /// Reference to the button that allow the player to remove ads.
    /// </summary>
    [SerializeField]
    [Header("Options")]
    private GameObject noAdsButton;
    /// <summary>
    /// Reference to the button that open parent object <see cref="buttonsGroup"/> of object holding other subsidiary buttons.
    /// </summary>
    [SerializeField]
    private Toggle optionsToggle;

    private int currentRecap;
    private TextMeshProUGUI lineLengthTextMesh;
    private TextMeshProUGUI lineStrengthTextMesh;
    private TextMeshProUGUI baitTextMesh;
    private TextMeshProUGUI idleTextMesh;
    private const string textTemplate = "<size=250%><sprite=0></size>\n" +
        "<line-height=70%><color=white><b><cspace=-0.25em>-------------------</cspace></b></color>\n" +
        "<size=90%>{0}</size>\n" +
        "<color=white><b><cspace=-0.25em>-------------------</cspace></color>\n" +
        "<size=110%><cspace=-0.2em>{1}</cspace></size>\n" +
        "<color=white><cspace=-0.25em>-------------------</cspace></b></color></line-height><line-height=110%>\n" +
        "<color=white><font=Chunkfive Ex SDF><cspace=0.1em>";

    private const string offlineEarningsTemplate = "<size=250%><sprite=0></size><line-height=110%>\n</line-height>" +
        "<line-height=60%><color=white><b><cspace=-0.25em>-------------------</cspace></b></color>\n" +
        "<size=90%>{0}</size>\n" +
        "<color=white><b><cspace=-0.25em>-------------------</cspace></color>\n" +
        "<size=90%><cspace=-0.2em>{1}</cspace></size>\n" +
        "<color=white><cspace=-0.25em>-------------------</cspace></b></color></line-height><line-height=110%>\n" +
        "<color=white><font=Chunkfive Ex SDF><cspace=0.1em>";

    private Coroutine checkRewardedVidRoutine;
    private Coroutine offlineEarningsRoutine;
    private List<FishRecap> recaps = new List<FishRecap>();
    private Coroutine[] particlePauseRoutines;
    private bool collectDouble = false;
    private float priceSize = 100;
    private string currentTemplate = string.Empty;

    public UILootBox UiLootBox;

    public UISkins uiSkins;

    protected void Awake()
    {
        GetComponents();
        Initialize();
    }

    /// <summary>
    /// Get component of the desired object in this monobehaviour now.
    /// </summary>
    private void GetComponents()
    {
        if (lineLengthButton)
            lineLengthTextMesh = lineLengthButton.GetComponentInChildren<TextMeshProUGUI>();
        if (lineStrengthButton)
            lineStrengthTextMesh = lineStrengthButton.GetComponentInChildren<TextMeshProUGUI>();
        if (baitButton)
            baitTextMesh = baitButton.GetComponentInChildren<TextMeshProUGUI>();
        if (idleButton)
            idleTextMesh = idleButton.GetComponentInChildren<TextMeshProUGUI>();
    }
    /// <summary>
    /// Initialize some variables needed for UIManager.
    /// </summary>
    private void Initialize()
    {
        // One routine slot per rarity particle system, so the slots line up with the particle
        // indexes used in ShowNextRecap.
        if (rarityParticles == null)
        {
            particlePauseRoutines = new Coroutine[0];
        }
        else
        {
            particlePauseRoutines = new Coroutine[rarityParticles.Length];
        }
        if (PerfectRating)
            perfectRatingParticles = PerfectRating.GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Add desired button behaviors from <see cref="DataManager"/>.
    /// </summary>
    protected void Start()
    {
        if (lineLengthButton)
            lineLengthButton.onClick.AddListener(DataManager.Instance.IncrementLength);
        if (lineStrengthButton)
            lineStrengthButton.onClick.AddListener(DataManager.Instance.IncrementStrength);
        if (baitButton)
            baitButton.onClick.AddListener(DataManager.Instance.IncrementBait);
        if (idleButton)
            idleButton.onClick.AddListener(DataManager.Instance.IncrementIdle);
        if (PerfectIndicator)
        {
            // The indicator's start position and rotation are kept so later updates can hold the
            // unused axis and keep the radial radius.
            indicatorInitialOffset = PerfectIndicator.localPosition;
            indicatorInitialRot = PerfectIndicator.rotation;
        }
        RefreshNoAds();
    }

    private void OnEnable()
    {
        GameManager.Instance.ChangedDaytime += ChangeDaytimeColors;
    }

    private void OnDisable()
    {
        GameManager.Instance.ChangedDaytime -= ChangeDaytimeColors;
    }

    private void ChangeDaytimeColors()
    {
        if (DaytimeColors == null)
            return;
        if (DaytimeColors.Length == 0)
            return;

        // The clamp keeps an out-of-range day time index on the first or last color instead of
        // throwing.
        Color c = DaytimeColors[Mathf.Clamp(GameManager.Instance.CurrentDayTime, 0, DaytimeColors.Length - 1)];

        // Only RGB is taken from the daytime color; each text keeps its current alpha so fades in
        // progress are not reset.
        moneyTextMesh.color = new Color(c.r, c.g, c.b, moneyTextMesh.alpha);
        PerfectRating.color = new Color(c.r, c.g, c.b, PerfectRating.alpha);
        ratingText.color = new Color(c.r, c.g, c.b, ratingText.alpha);
        rewardMoney.color = new Color(c.r, c.g, c.b, rewardMoney.alpha);
    }

    /// <summary>
    /// Refresh the text elements for all the upgrade price according to the actual player's money.
    /// </summary>
    protected void Update()
    {
        long length = DataManager.Instance.LineLengthPrice;
        long strength = DataManager.Instance.LineStrengthPrice;
        long bait = DataManager.Instance.BaitPrice;
        long idle = DataManager.Instance.IdlePrice;

        SetButtonColors(length, lineLengthButton, lineLengthTextMesh);
        SetButtonColors(strength, lineStrengthButton, lineStrengthTextMesh);
        SetButtonColors(bait, baitButton, baitTextMesh);
        SetButtonColors(idle, idleButton, idleTextMesh);

        // LineLengthValue and MaxDepth are compared as negatives of each other, so the button is
        // locked once the line reaches the max depth even if the player can afford it. This runs
        // after SetButtonColors so it overrides the interactable set there.
        if (-DataManager.Instance.LineLengthValue <= GameManager.Instance.MaxDepth)
            lineLengthButton.interactable = false;

        // A new NumberFormatInfo is built every frame so "N0" groups thousands with a space, e.g.
        // 1234567 becomes "1 234 567".
        System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
        nfi.NumberGroupSeparator = " ";

        moneyTextMesh.text = "$" + DataManager.Instance.MoneyToShow.ToString("N0", nfi);

        if (lineLengthTextMesh)
        {
            // Price font size shrinks with the digit count of the price: 3 digits or fewer gives
            // 110%, 10 or more gives 65%, linear between. Example: a 6-digit price gives
            // InverseLerp(3,10,6) = 3/7, so 110 - 45*3/7 ≈ 90.7%.
            priceSize = Mathf.Lerp(110, 65, Mathf.InverseLerp(3, 10, length.ToString().Length));
            // The template is rebuilt every frame because the price size is appended as a literal
            // into the size tag; {2} is the price slot and must stay after that tag.
            currentTemplate = textTemplate + "<size=" + priceSize.ToString() + "%>{2}";

            // Same depth test as above; at max depth the label shows the absolute max depth and
            // "MAX" instead of a price.
            if (-DataManager.Instance.LineLengthValue <= GameManager.Instance.MaxDepth)
                lineLengthTextMesh.text = string.Format(currentTemplate, "长度",
            Mathf.Abs(GameManager.Instance.MaxDepth).ToString() + "米", "MAX");
            else
                lineLengthTextMesh.text = string.Format(currentTemplate, "长度",
            DataManager.Instance.LineLengthValue.ToString() + "米", "$" + length.ToString("N0", nfi));
        }
        if (lineStrengthTextMesh)
        {
            priceSize = Mathf.Lerp(110, 65, Mathf.InverseLerp(3, 10, strength.ToString().Length));
            currentTemplate = textTemplate + "<size=" + priceSize.ToString() + "%>{2}";

            lineStrengthTextMesh.text = string.Format(currentTemplate, "力量",
            DataManager.Instance.LineStrengthValue.ToString() + "条鱼", "$" + strength.ToString("N0", nfi));
        }
        if (baitTextMesh)
        {
            priceSize = Mathf.Lerp(110, 65, Mathf.InverseLerp(3, 10, bait.ToString().Length));
            currentTemplate = textTemplate + "<size=" + priceSize.ToString() + "%>{2}";

            baitTextMesh.text = string.Format(currentTemplate, "BAIT",
            DataManager.Instance.BaitOwned.ToString(), "$" + bait.ToString("N0", nfi));
        }
        if (idleTextMesh)
        {
            priceSize = Mathf.Lerp(110, 65, Mathf.InverseLerp(3, 10, idle.ToString().Length));
            currentTemplate = offlineEarningsTemplate + "<size=" + priceSize.ToString() + "%>{2}";

            idleTextMesh.text = string.Format(currentTemplate, "离线收益",
            "+$" + FormatNumber(DataManager.Instance.IdleValue) + "/分钟", "$" + idle.ToString("N0", nfi));
        }
    }

    /// <summary>
    /// Calculate the position of the <see cref="PerfectIndicator"/> according to a value.
    /// </summary>
    /// <param name="perfectCycleValue">Value to calculate the position of <see cref="PerfectIndicator"/>+</param>
    public void UpdatePerfectBar(float perfectCycleValue)
    {
        if (!PerfectBar || !PerfectIndicator)
            return;

        switch (PerfectDir)
        {
            case Image.FillMethod.Horizontal:
                // For horizontal movement, a Right or Top origin starts from the bar's min edge;
                // any other origin starts from the max edge. perfectCycleValue from 0 to 1 covers
                // the full width.
                if (PerfectOrigin == Image.Origin360.Right || PerfectOrigin == Image.Origin360.Top)
                    PerfectIndicator.localPosition = new Vector2(PerfectBar.rect.min.x + (PerfectBar.rect.width * perfectCycleValue), indicatorInitialOffset.y);
                else
                    PerfectIndicator.localPosition = new Vector2(PerfectBar.rect.max.x - (PerfectBar.rect.width * perfectCycleValue), indicatorInitialOffset.y);
                break;

            case Image.FillMethod.Vertical:
                if (PerfectOrigin == Image.Origin360.Bottom || PerfectOrigin == Image.Origin360.Left)
                    PerfectIndicator.localPosition = new Vector2(indicatorInitialOffset.x, PerfectBar.rect.min.y + (PerfectBar.rect.height * perfectCycleValue));
                else
                    PerfectIndicator.localPosition = new Vector2(indicatorInitialOffset.x, PerfectBar.rect.max.y - (PerfectBar.rect.height * perfectCycleValue));
                break;

            case Image.FillMethod.Radial90:
                // Radial modes place the indicator on a circle whose radius is the start offset
                // length. The angle starts at -90° plus 90° per origin enum step and sweeps 90°,
                // 180° or 360° as the value goes from 0 to 1.
                PerfectIndicator.localPosition = new Vector2(
                    Mathf.Cos((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (Mathf.PI / 2f) * (perfectCycleValue)),
                    Mathf.Sin((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (Mathf.PI / 2f) * (perfectCycleValue))
                    ) * indicatorInitialOffset.magnitude;

                // The indicator is turned so its up axis points toward the bar's center, then the
                // start rotation is applied on top.
                PerfectIndicator.rotation = Quaternion.LookRotation(Vector3.forward, PerfectBar.position - PerfectIndicator.position) * indicatorInitialRot;
                break;

            case Image.FillMethod.Radial180:
                PerfectIndicator.localPosition = new Vector2(
                    Mathf.Cos((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (Mathf.PI) * (perfectCycleValue)),
                    Mathf.Sin((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (Mathf.PI) * (perfectCycleValue))
                    ) * indicatorInitialOffset.magnitude;

                PerfectIndicator.rotation = Quaternion.LookRotation(Vector3.forward, PerfectBar.position - PerfectIndicator.position) * indicatorInitialRot;
                break;

            case Image.FillMethod.Radial360:
                PerfectIndicator.localPosition = new Vector2(
                    Mathf.Cos((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (2f * Mathf.PI) * (perfectCycleValue)),
                    Mathf.Sin((-Mathf.PI / 2f) + (Mathf.PI / 2f) * (int)PerfectOrigin + (2f * Mathf.PI) * (perfectCycleValue))
                    ) * indicatorInitialOffset.magnitude;

                PerfectIndicator.rotation = Quaternion.LookRotation(Vector3.forward, PerfectBar.position - PerfectIndicator.position) * indicatorInitialRot;
                break;

            default:
                break;
        }
    }

    private void SetButtonColors(long price, Button button, TextMeshProUGUI textMesh)
    {
        if (!button)
            return;

        // The button is usable only when money covers the price, and both the button and its label
        // dim to 70% alpha otherwise.
        bool affordable = DataManager.Instance.Money >= price;

        button.interactable = affordable;
        Color c = button.image.color;
        c.a = affordable ? 1f : 0.7f;
        button.image.color = c;

        c = textMesh.color;
        c.a = affordable ? 1f : 0.7f;
        textMesh.color = c;
    }

    #region CanvasGroup Main
    /// <summary>
    /// Killing running fades first stops a half-finished show tween from fighting this fade; alpha
    /// is forced to the start value so the fade always runs the full range.
    /// </summary>
    private void HideGroup(CanvasGroup group, float t)
    {
        group.interactable = false;
        group.blocksRaycasts = false;
        group.DOKill();
        group.alpha = 1f;
        group.DOFade(0f, t);
    }

    private void ShowGroup(CanvasGroup group, float t)
    {
        group.interactable = true;
        group.blocksRaycasts = true;
        group.DOKill();
        group.alpha = 0f;
        group.DOFade(1f, t);
    }

    /// <summary>
    /// Show <see cref="PerfectGroup"/>.
    /// </summary>
    /// <param name="t">Time to execute animation.</param>
    public void ShowPerfectBar(float t = 0.3f)
    {
        if (!PerfectGroup)
            return;

        // Only fades in when nearly hidden, so repeated calls while visible do not flash the bar
        // back to zero.
        if (PerfectGroup.alpha < 0.05f)
            ShowGroup(PerfectGroup, t);
    }

    /// <summary>
    /// Hide <see cref="PerfectGroup"/>.
    /// </summary>
    /// <param name="t">Time to execute animation.</param>
    public void HidePerfectBar(float t = 0.3f)
    {
        if (!PerfectGroup)
            return;

        if (PerfectGroup.alpha > 0)
            HideGroup(PerfectGroup, t);
        if (PerfectRating)
            PerfectRating.alpha = 0f;
    }

    /// <summary>
    /// Hide upgrade buttons and the button toggling them.
    /// </summary>
    /// <param name="t">Time to execute animation.</param>
    public void HideMain(float t)
    {
        if (buttonsGroup.alpha > 0)
            HideGroup(buttonsGroup, t);
        if (optionsToggle)
            optionsToggle.isOn = false;
    }
    #endregion

    #region CanvasGroup Rewards
    /// <summary>
    /// Execute sequence for the rewards when catching all fish.
    /// </summary>
    /// <param name="time">Time for one animation of hiding and showing of the sequence.</param>
    public void DoRecap(float time)
    {
        if (!buttonsGroup)
            return;

        if (buttonsGroup.alpha > 0)
            HideGroup(buttonsGroup, time);

        if (!recapParent)
            return;
        ShowGroup(recapParent, time);
    }

    /// <summary>
    /// Hide and show principal canvas group after the end of the rewards sequence.
    /// </summary>
    /// <param name="time">Time of animation.</param>
    public void FinishRecap(float time)
    {
        if (!buttonsGroup)
            return;

        ShowGroup(buttonsGroup, time);

        if (!recapParent)
            return;
        HideGroup(recapParent, time);
    }
    
    /// <summary>
    /// Reset and hide all recaps, mainly called at the start of a sequence.
    /// </summary>
    public void HideRecaps()
    {
        currentRecap = 0;
        if (rewardMoney)
        {
            // The reward is reset to "+$0" and hidden so the next sequence starts from a blank
            // state even before its first update.
            rewardMoney.text = "+$0";
            rewardMoney.gameObject.SetActive(false);
        }
        if (ratingText)
        {
            ratingText.text = string.Empty;
            ratingText.gameObject.SetActive(false);
        }
        if (recaps.Count == 0)
            return;

        for (int i = 0; i < recaps.Count; i++)
            recaps[i].gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Show a recap of a fish caught. This create new <see cref="FishRecap"/> if one is not available.
    /// </summary>
    /// <param name="fish">Sprite of the fish to display.</param>
    /// <param name="fishCount">Quantity of the fish to display</param>
    /// <param name="instant">Does the object need to be showed instantly ?</param>
    /// <param name="fishRarity">Rarity index of the fish caught, 0 will mean common.</param>
    public void ShowNextRecap(Sprite fish, int fishCount, bool instant,  int fishRarity = 0)
    {
        // A new recap is created only when the slot at currentRecap does not exist yet, so the
        // list grows up to maxRecaps and then reuses slots as currentRecap wraps to 0.
        if (recaps.Count <= currentRecap)
        {
            // worldPositionStays is true, so the scale is reset to one right after parenting to
            // keep the prefab size.
            recaps.Add(Instantiate(recapPrefab, recapParent.transform, true));
            recaps[recaps.Count - 1].transform.localScale = Vector3.one;
        }

        // Rarity 0 is common and plays no effect. Rarity n uses particle slot n-1, clamped to the
        // last slot, e.g. rarity 5 with 3 systems uses slot 2.
        if (fishRarity > 0 && rarityParticles != null)
        {
            MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactMedium);

            if (rarityParticles.Length > 0)
            {
                // A running play routine for the same slot is stopped first so an earlier stop
                // cannot cut the new burst short.
                if (particlePauseRoutines[Mathf.Min(fishRarity - 1, rarityParticles.Length - 1)] != null)
                    StopCoroutine(particlePauseRoutines[Mathf.Min(fishRarity - 1, rarityParticles.Length - 1)]);
                particlePauseRoutines[Mathf.Min(fishRarity - 1, rarityParticles.Length - 1)] = StartCoroutine(playParticles(Mathf.Min(fishRarity - 1, rarityParticles.Length - 1)));
            }
        }
        
        // This indexes DaytimeColors with no empty check, unlike ChangeDaytimeColors, so the array
        // must hold at least one color before any recap is shown.
        recaps[currentRecap].FishQuantity.color = DaytimeColors[Mathf.Clamp(GameManager.Instance.CurrentDayTime, 0, DaytimeColors.Length - 1)];
        recaps[currentRecap].Show(fish, fishCount, instant, fishRarity);
        currentRecap++;
        // Wraps back to the first slot once maxRecaps is reached; with maxRecaps of 0 or less it
        // wraps after every recap.
        if (currentRecap >= maxRecaps)
            currentRecap = 0;
    }

    /// <summary>
    /// Emits for half the recap animation length, then stops emitting and lets live particles
    /// finish.
    /// </summary>
    private IEnumerator playParticles(int index)
    {
        if (!rarityParticles[index])
            yield break;
        rarityParticles[index].Play(true);
        yield return new WaitForSeconds(recapPrefab.AnimationDuration / 2);
        rarityParticles[index].Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Update the base price to display while doing the sequence of showing reward.
    /// </summary>
    /// <param name="amt"></param>
    public void UpdateReward(int amt, bool doubled = false)
    {
        if (rewardMoney)
        {
            rewardMoney.gameObject.SetActive(true);
            if (!doubled)
            {
                rewardMoney.text = "+$" + amt.ToString();
                rewardMoney.transform.DOKill();
                rewardMoney.transform.localScale = Vector3.one;
                rewardMoney.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 2, 1f);
            }
            else
                StartCoroutine(updateDoubledReward(amt));
        }
    }

    private IEnumerator updateDoubledReward(int amt)
    {
        rewardMoney.text = "+$" + amt.ToString();
        rewardMoney.transform.DOKill();
        rewardMoney.transform.localScale = Vector3.one;
        rewardMoney.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 2, 1f);

        if (doubleRewardParticles)
            doubleRewardParticles.Play();
        yield return new WaitForSeconds(0.5f);
        if (doubleRewardParticles)
            doubleRewardParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Show the text at the bottom of rewards sequence.
    /// </summary>
    public void ShowRating()
    {
        ratingText.text = "很棒的钓鱼!";
        ratingText.gameObject.SetActive(true);
        ratingText.transform.DOKill();
        ratingText.transform.localScale = Vector3.one;
        ratingText.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 2, 1f);
    }

    public Tween PerfectRatingAnim(float perfectValue)
    {
        // A value of exactly 1 always gives the best rating plus a heavy haptic. Other values
        // round into the lower ratings only, so the best one is kept for a perfect hit. Example
        // with 3 ratings: 0.7 rounds 2*0.7 to 1 ("Nice!"), clamped to at most index 1.
        if (Mathf.Approximately(perfectValue, 1f))
        {
            PerfectRating.text = Ratings[Ratings.Length - 1];
            MobileHapticManager.Instance.Vibrate(MobileHapticManager.E_FeedBackType.ImpactHeavy);
        }
        else if (Ratings.Length >= 2)
            PerfectRating.text = Ratings[Mathf.Clamp(Mathf.RoundToInt((Ratings.Length - 1) * perfectValue), 0, Ratings.Length - 2)];
        else
            PerfectRating.text = Ratings[0];

        // Particles play for any rating above half, not only for the top one.
        if (perfectValue > 0.5f && perfectRatingParticles)
        {
            perfectRatingParticles.Play();
        }

        PerfectRating.alpha = 1f;
        // The punch tween is returned so callers can wait on or chain it.
        return PerfectRating.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 2, 1f);
    }
    #endregion

    #region Offline Earnings
    /// <summary>
    /// Show collect offline earning when the player respawn the game.
    /// </summary>
    public void ShowOfflineEarnings()
    {
        // Only one popup routine may run; further calls are ignored until the running one clears
        // the field at its end.
        if (offlineEarningsRoutine != null)
            return;
        offlineEarningsRoutine = StartCoroutine(OfflineEarningsPopup());
    }

    private IEnumerator OfflineEarningsPopup()
    {
        if (!offlineEarningsPopup)
            yield break;

        buttonsGroup.interactable = false;
        offlineEarningsPopup.gameObject.SetActive(true);
        if (offlineEarningsPopup.alpha < 1f)
            offlineEarningsPopup.DOFade(1f, 0.3f);
        offlineEarningsPopup.interactable = true;

        // The popup stays open while it is interactable. Collect actions end the loop by setting
        // interactable to false, and the amount and ad button refresh each frame until then.
        while (offlineEarningsPopup.interactable)
        {
            offlineEarningsText.text = "+$" + DataManager.Instance.GetOfflineEarnings();
            if (doubleOfflineEarnings)
            {
                if (GameManager.NoAdVersion)
                    doubleOfflineEarnings.gameObject.SetActive(false);
                else
                    doubleOfflineEarnings.interactable = VoodooSauce.IsRewardedVideoAvailable() || Application.isEditor;
            }

            yield return null;
        }

        // Money is paid only after the fade-out completes. The earnings are read again at payout
        // time, and doubled when collectDouble is set.
        yield return offlineEarningsPopup.DOFade(0f, 0.3f).WaitForCompletion();

        buttonsGroup.interactable = true;
        offlineEarningsPopup.gameObject.SetActive(false);
        if (collectDouble)
            DataManager.Instance.IncrementMoney(DataManager.Instance.GetOfflineEarnings() * 2);
        else
            DataManager.Instance.IncrementMoney(DataManager.Instance.GetOfflineEarnings());

        // The time is saved after payout so the same offline period is not paid twice.
        DataManager.Instance.SaveTime();
        offlineEarningsRoutine = null;
    }

    public void CollectDoubleOffline()
    {
        // In the editor or the no-ad version, doubling is granted at once with no video.
        if (Application.isEditor || GameManager.NoAdVersion)
        {
            collectDouble = true;
            offlineEarningsPopup.interactable = false;
        }
        else
        {
            VoodooSauce.ShowRewardedVideo(OnFinishedRewardedAd);
        }
    }

    /// <summary>
    /// An ad closed early still closes the popup, with the normal single payout.
    /// </summary>
    private void OnFinishedRewardedAd(bool watchedAll)
    {
        if (watchedAll)
            collectDouble = true;
        else
            collectDouble = false;

        offlineEarningsPopup.interactable = false;
    }
    #endregion

    /// <summary>
    /// Show all collect buttons ads rewarded video or simple.
    /// </summary>
    /// <param name="time">Time of the animation.</param>
    public void ShowCollectButtons(float time)
    {
        if (!collectButtons)
            return;

        ShowGroup(collectButtons, time);

        // The routine field is only set when the ad button exists; HideCollectButtons stops it
        // only once it is set.
        if (rewardedAdButton)
            checkRewardedVidRoutine = StartCoroutine(CheckForRewardedVid());

        if (!GameManager.NoAdVersion)
            VoodooSauce.ShowCrossPromo(null, null);
    }

    /// <summary>
    /// Hide all collect buttons ads rewarded video or simple.
    /// </summary>
    /// <param name="time">Time of the animation.</param>
    public void HideCollectButtons(float time)
    {
        if (!collectButtons)
            return;

        HideGroup(collectButtons, time);

        if (checkRewardedVidRoutine != null)
            StopCoroutine(checkRewardedVidRoutine);

        if (!GameManager.NoAdVersion)
            VoodooSauce.HideCrossPromo();
    }

    /// <summary>
    /// Coroutine to check if the rewarded video is available or not.
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckForRewardedVid()
    {
        // Polls every frame while the collect buttons are interactable; HideGroup clears that
        // flag, which also ends the loop.
        while (collectButtons.interactable)
        {
            if (GameManager.NoAdVersion)
            {
                rewardedAdButton.gameObject.SetActive(false);
            }
            else
            {
                rewardedAdButton.gameObject.SetActive(true);
                rewardedAdButton.interactable = VoodooSauce.IsRewardedVideoAvailable();
            }

            yield return null;
        }
    }
    
    /// <summary>
    /// Get IAP for remove ads.
    /// </summary>
    public void BuyNoAds()
    {
        if (GameManager.NoAdVersion)
            return;

        PurchaseDelegate.Instance.Purchase("io.voodoo.fishmaster.noads");
    }

    public void RestorePurchases()
    {
        if (GameManager.NoAdVersion)
            return;

        VoodooSauce.RestorePurchases();
    }

    /// <summary>
    /// Refresh if object is showed respect to <see cref="GameManager.NoAdVersion"/>.
    /// </summary>
    public void RefreshNoAds()
    {
        if (noAdsButton)
            noAdsButton.SetActive(!GameManager.NoAdVersion);
    }

    public void ShowGDPR()
    {
        if (GameManager.NoAdVersion)
            return;

        VoodooSauce.ShowConsent();
    }

    /// <summary>
    /// Values are shown in compact form with fewer decimals as they grow. Examples: 12345 gives
    /// "12.35k", 150000 gives "150k", 2500000 gives "2.5M", 123456789 gives "123.5M". Below 10000
    /// it uses plain grouping, e.g. "9,999".
    /// </summary>
    static string FormatNumber(long num)
    {
        if (num >= 100000000)
            return (num / 1000000D).ToString("0.#M");
        if (num >= 1000000)
            return (num / 1000000D).ToString("0.##M");
        if (num >= 100000)
            return (num / 1000D).ToString("0.#k");
        if (num >= 10000)
            return (num / 1000D).ToString("0.##k");

        return num.ToString("#,0");
    }
}
