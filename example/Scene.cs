/*
 * Builds the scene in code under an inactive "Scene" root: the managers, then the canvas holding
 * UIManager and its controls. UIManager's private serialized fields are filled by name through
 * Set, and fields that are public are assigned directly. Every tappable button is recorded in
 * Buttons, and each control that Program prints is kept in a public field. The root is activated
 * last, after every reference is set. As in Unity, components under an inactive object are not
 * awakened until then, so none of them sees a half-wired scene.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The game's scene as Unity would load it: the managers and the UI, with every reference that
/// <see cref="UIManager"/> holds set as its serializer would. Art is a blank placeholder.
/// </summary>
public class Scene
{
    /// <summary>
    /// These fields hold the same objects that are written into UIManager, so Program can read them
    /// without reflection. For example, MoneyText is the object set as "moneyTextMesh".
    /// </summary>
    public GameManager Game;
    public DataManager Data;
    public UIManager UI;
    /// <summary>
    /// The buttons a player can tap, by the name the example's "tap" command takes.
    /// </summary>
    public Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    public TextMeshProUGUI MoneyText, PerfectRating, RewardMoney, RatingText, OfflineEarningsText;
    public CanvasGroup ButtonsGroup, RecapParent, CollectButtons, OfflineEarningsPopup;
    public ParticleSystem PerfectRatingParticles, DoubleRewardParticles;
    public ParticleSystem[] RarityParticles;
    public Toggle OptionsToggle;

    /// <summary>
    /// Unload what runs and load the scene; its Start runs with the first frame.
    /// </summary>
    public static Scene Load()
    {
        Player.Clear();
        Scene scene = new Scene();
        GameObject root = new GameObject("Scene");
        // Kept inactive until the activation at the end of Load.
        root.SetActive(false);
        scene.Game = Add<GameManager>(root, "GameManager");
        scene.Data = Add<DataManager>(root, "DataManager");
        Add<PurchaseDelegate>(root, "PurchaseDelegate");
        // The UIManager sits on the "Canvas" object, and every UI control below is created as a
        // child of it.
        UIManager ui = scene.UI = Add<UIManager>(root, "Canvas");
        GameObject canvas = ui.gameObject;

        // Four colours, matching the count of GameManager's daytimeLengths.
        ui.DaytimeColors = new[] { new Color(1f, 0.8f, 0.6f, 1f), new Color(1f, 1f, 0.8f, 1f), new Color(1f, 0.6f, 0.3f, 1f), new Color(0.6f, 0.7f, 1f, 1f) };
        // The field name must match exactly. Otherwise GetField returns null and Load throws
        // instead of leaving the reference unset.
        Set(ui, "moneyTextMesh", scene.MoneyText = Add<TextMeshProUGUI>(canvas, "Money"));
        Set(ui, "buttonsGroup", scene.ButtonsGroup = Add<CanvasGroup>(canvas, "Upgrades"));
        Set(ui, "lineLengthButton", AddButton(scene, scene.ButtonsGroup.gameObject, "length"));
        Set(ui, "lineStrengthButton", AddButton(scene, scene.ButtonsGroup.gameObject, "strength"));
        Set(ui, "baitButton", AddButton(scene, scene.ButtonsGroup.gameObject, "bait"));
        Set(ui, "idleButton", AddButton(scene, scene.ButtonsGroup.gameObject, "idle"));

        // The fight bar starts invisible at alpha 0.
        ui.PerfectGroup = Add<CanvasGroup>(canvas, "Perfect");
        ui.PerfectGroup.alpha = 0f;
        ui.PerfectBar = (RectTransform)Add<Image>(ui.PerfectGroup.gameObject, "PerfectBar").transform;
        // Rect(-200, -20, 400, 40) spans -200 to 200 across and -20 to 20 up, centred on the bar.
        ui.PerfectBar.rect = new Rect(-200f, -20f, 400f, 40f);
        ui.PerfectIndicator = (RectTransform)Add<Image>(ui.PerfectBar.gameObject, "PerfectIndicator").transform;
        // This starts the indicator at y 50, above the bar's top edge at 20.
        ui.PerfectIndicator.localPosition = new Vector3(0f, 50f, 0f);
        ui.PerfectRating = scene.PerfectRating = Add<TextMeshProUGUI>(ui.PerfectGroup.gameObject, "PerfectRating");
        scene.PerfectRatingParticles = Add<ParticleSystem>(ui.PerfectRating.gameObject, "Particles");

        // The recap template is not parented under the root and stays inactive, so it is never
        // shown itself. UIManager receives it through "recapPrefab".
        GameObject recapPrefab = new GameObject("FishRecap", typeof(RectTransform));
        recapPrefab.SetActive(false);
        FishRecap recap = recapPrefab.AddComponent<FishRecap>();
        recap.FishQuantity = Add<TextMeshProUGUI>(recapPrefab, "Quantity");
        // fishImage and group are private on FishRecap, so they go through Set like UIManager's
        // fields.
        Set(recap, "fishImage", Add<Image>(recapPrefab, "Fish"));
        Set(recap, "group", recapPrefab.AddComponent<CanvasGroup>());
        Set(ui, "recapPrefab", recap);
        Set(ui, "recapParent", scene.RecapParent = Add<CanvasGroup>(canvas, "Recap"));
        scene.RecapParent.alpha = 0f;
        // An int is boxed and written by reflection like any reference.
        Set(ui, "maxRecaps", 3);
        Set(ui, "rewardMoney", scene.RewardMoney = Add<TextMeshProUGUI>(scene.RecapParent.gameObject, "Reward"));
        Set(ui, "ratingText", scene.RatingText = Add<TextMeshProUGUI>(scene.RecapParent.gameObject, "Rating"));
        scene.RarityParticles = new[] { Add<ParticleSystem>(canvas, "Rare"), Add<ParticleSystem>(canvas, "Epic"), Add<ParticleSystem>(canvas, "Legendary") };
        Set(ui, "rarityParticles", scene.RarityParticles);
        // The collect buttons start invisible and not interactable.
        Set(ui, "collectButtons", scene.CollectButtons = Add<CanvasGroup>(canvas, "CollectButtons"));
        scene.CollectButtons.alpha = 0f;
        scene.CollectButtons.interactable = false;
        AddButton(scene, scene.CollectButtons.gameObject, "collect");
        Set(ui, "rewardedAdButton", AddButton(scene, scene.CollectButtons.gameObject, "rewarded"));
        ui.doubleRewardParticles = scene.DoubleRewardParticles = Add<ParticleSystem>(canvas, "DoubleReward");

        // The popup's object starts inactive, which is the flag Program.Print checks before
        // printing the popup line.
        Set(ui, "offlineEarningsPopup", scene.OfflineEarningsPopup = Add<CanvasGroup>(canvas, "OfflineEarnings"));
        scene.OfflineEarningsPopup.gameObject.SetActive(false);
        scene.OfflineEarningsPopup.alpha = 0f;
        Set(ui, "offlineEarningsText", scene.OfflineEarningsText = Add<TextMeshProUGUI>(scene.OfflineEarningsPopup.gameObject, "Earnings"));
        Set(ui, "doubleOfflineEarnings", AddButton(scene, scene.OfflineEarningsPopup.gameObject, "double"));
        // Tapping "double" calls CollectDoubleOffline on the UIManager directly.
        scene.Buttons["double"].onClick.AddListener(ui.CollectDoubleOffline);
        // The plain collect button closes the popup, as the scene's click event sets the group's interactable.
        AddButton(scene, scene.OfflineEarningsPopup.gameObject, "offline").onClick.AddListener(() => scene.OfflineEarningsPopup.interactable = false);

        GameObject options = new GameObject("Options", typeof(RectTransform));
        options.transform.parent = canvas.transform;
        // The noAdsButton field takes the button's GameObject, not the Button.
        Set(ui, "noAdsButton", AddButton(scene, options, "noads").gameObject);
        scene.Buttons["noads"].onClick.AddListener(ui.BuyNoAds);
        AddButton(scene, options, "restore").onClick.AddListener(ui.RestorePurchases);
        AddButton(scene, options, "gdpr").onClick.AddListener(ui.ShowGDPR);
        Set(ui, "optionsToggle", scene.OptionsToggle = Add<Toggle>(canvas, "OptionsToggle"));
        ui.UiLootBox = Add<UILootBox>(canvas, "LootBox");
        ui.uiSkins = Add<UISkins>(canvas, "Skins");

        // Activation comes after all wiring.
        root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// Set a serialized field, private or public, as Unity's serializer does when it loads the scene.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // The lookup uses the runtime type of target. A private field declared on a base class is
        // not found, which leaves null and throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static T Add<T>(GameObject parent, string name) where T : Component, new()
    {
        // Every created object gets a RectTransform, which lets Load cast transform to
        // RectTransform for the fight bar and its indicator.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    private static Button AddButton(Scene scene, GameObject parent, string name)
    {
        Button button = scene.Buttons[name] = Add<Button>(parent, name);
        // The button's image is an Image on its own object. Its text is a "Label" child, which
        // Program.Label reads.
        button.image = button.gameObject.AddComponent<Image>();
        Add<TextMeshProUGUI>(button.gameObject, "Label");
        return button;
    }
}
