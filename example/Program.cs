/*
 * Each input line is split into words and passed to Run, which checks the fixed verbs tap, earn,
 * wait and set first. Any other first word is looked up as a public UIManager method and invoked
 * on the scene's UIManager, with its arguments converted by Parse. Print then renders the
 * references that Scene recorded as text lines, and Group, Text and Label format single controls
 * for it. One Scene, built once by Scene.Load, is shared by every command, and one Player.Frame
 * runs before the first Print.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The start: loads the scene, runs the player loop and reads commands from standard input, one a line.
/// After each command the game runs 0.4 s and the screen is printed. At the end of input the application quits.
/// </summary>
public static class Program
{
    /// <summary>
    /// The button names must match the keys that Scene.AddButton puts in Scene.Buttons, or "tap"
    /// fails with a missing key.
    /// </summary>
    private const string Help = "commands: tap <button> | earn <money> | wait <seconds> | set <UIManager field> <value> | <UIManager method> [arguments] | quit\n" +
        "buttons: length strength bait idle collect rewarded offline double noads restore gdpr";

    public static void Main()
    {
        Scene scene = Scene.Load();
        Player.Frame();
        Console.WriteLine(Help);
        Print(scene);
        string line;
        // Input stops at end of input (ReadLine gives null) or at a line that trims to exactly
        // "quit". Both paths reach Player.Quit; "quit now" instead goes to Run and gets the help
        // text.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // RemoveEmptyEntries keeps repeated spaces from producing empty arguments. A blank
            // line gives no words and is skipped without a screen print.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // A bad command never ends the loop. An unknown button key, a missing argument, a
            // failed parse or a null field all throw here, and the message is printed followed by
            // the screen as usual.
            try
            {
                Run(scene, words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            Print(scene);
        }
        Player.Quit();
    }

    private static void Run(Scene scene, string[] words)
    {
        string[] args = words.Skip(1).ToArray();
        // The verbs are tested before this lookup is used, so a UIManager method named tap, earn,
        // wait or set can never be called. GetMethod(string) sees only public methods and throws
        // AmbiguousMatchException for an overloaded name.
        MethodInfo method = typeof(UIManager).GetMethod(words[0]);
        if (words[0] == "tap")
            scene.Buttons[args[0]].Press();
        else if (words[0] == "earn")
            scene.Data.IncrementMoney(long.Parse(args[0]));
        else if (words[0] == "wait")
            Player.Run(float.Parse(args[0]));
        else if (words[0] == "set")
        {
            // GetField(string) finds only public fields. An unknown or private name gives null,
            // and the NullReferenceException from SetValue is printed by Main.
            FieldInfo field = typeof(UIManager).GetField(args[0]);
            field.SetValue(scene.UI, Parse(args[1], field.FieldType));
        }
        else if (method != null)
        {
            ParameterInfo[] parameters = method.GetParameters();
            // Words beyond the parameter count are ignored, and missing ones take the parameter's
            // DefaultValue. DoNotWrapExceptions lets an exception thrown by the method reach Main
            // with its own message instead of a TargetInvocationException.
            method.Invoke(scene.UI, BindingFlags.DoNotWrapExceptions, null, parameters.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray(), null);
        }
        else
        {
            // Unknown words return before Player.Run, so no game time passes, but Main still
            // prints the screen.
            Console.WriteLine(Help);
            return;
        }
        // After "wait 2" this makes the total 2.4 s of game time.
        Player.Run(0.4f);
    }

    /// <summary>
    /// A typed argument as the parameter's type; a sprite is a blank placeholder with that name.
    /// </summary>
    private static object Parse(string text, Type type)
    {
        if (type == typeof(Sprite))
            return new Sprite { name = text };
        // Enum names match regardless of case, and Enum.Parse also accepts a numeric string.
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        // The invariant culture makes "0.5" parse with a dot on any machine locale. A type that is
        // not IConvertible, such as CanvasGroup, throws InvalidCastException.
        return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static void Print(Scene scene)
    {
        UIManager ui = scene.UI;
        Console.WriteLine("-- screen at " + Time.time.ToString("0.##") + " s, daytime " + scene.Game.CurrentDayTime + (GameManager.NoAdVersion ? ", no ads" : string.Empty));
        Console.WriteLine("money: " + scene.MoneyText.text + " colour " + scene.MoneyText.color);
        Console.WriteLine("upgrades" + Group(scene.ButtonsGroup) + ": " + string.Join(" | ", new[] { "length", "strength", "bait", "idle" }.Select(n => Label(scene, n))));
        // The cast to Vector2 drops z, so the indicator prints as (x, y).
        Console.WriteLine("fight bar" + Group(ui.PerfectGroup) + ": indicator " + (Vector2)ui.PerfectIndicator.localPosition + ", rating \"" + ui.PerfectRating.text + "\" alpha " +
            ui.PerfectRating.alpha.ToString("0.##") + (scene.PerfectRatingParticles.isEmitting ? ", particles" : string.Empty));
        // Passing true includes inactive recaps, which are marked " hidden". Rarity particles are
        // listed by their object names Rare, Epic or Legendary while emitting.
        Console.WriteLine("recap" + Group(scene.RecapParent) + ": " + Text(scene.RewardMoney) + " " + Text(scene.RatingText) + " fish [" +
            string.Join(", ", scene.RecapParent.GetComponentsInChildren<FishRecap>(true).Select(r => r.FishQuantity.text + (r.gameObject.activeSelf ? string.Empty : " hidden"))) + "]" +
            string.Concat(scene.RarityParticles.Where(p => p.isEmitting).Select(p => ", " + p.gameObject.name + " particles")) +
            (scene.DoubleRewardParticles.isEmitting ? ", double reward particles" : string.Empty));
        Console.WriteLine("collect buttons" + Group(scene.CollectButtons) + ": " + Label(scene, "collect") + " | " + Label(scene, "rewarded") + (VoodooSauce.CrossPromoShown ? ", cross promo shown" : string.Empty));
        // This line is printed only while the popup's own object is active. Scene.Load starts it
        // inactive.
        if (scene.OfflineEarningsPopup.gameObject.activeSelf)
            Console.WriteLine("offline earnings" + Group(scene.OfflineEarningsPopup) + ": " + scene.OfflineEarningsText.text + ", " + Label(scene, "offline") + " | " + Label(scene, "double"));
        Console.WriteLine("options: " + Label(scene, "noads") + " | " + Label(scene, "restore") + " | " + Label(scene, "gdpr") + ", toggle " + (scene.OptionsToggle.isOn ? "on" : "off"));
    }

    private static string Group(CanvasGroup group)
    {
        // For example, a hidden, locked group gives " (alpha 0, locked)".
        return " (alpha " + group.alpha.ToString("0.##") + (group.interactable ? string.Empty : ", locked") + ")";
    }

    private static string Text(TMPro.TextMeshProUGUI text)
    {
        // Only the text's own active flag is checked, not its parents'.
        return text.gameObject.activeSelf ? "\"" + text.text + "\"" : "(hidden)";
    }

    /// <summary>
    /// A button's name, label without its rich text tags, and state.
    /// </summary>
    private static string Label(Scene scene, string name)
    {
        UnityEngine.UI.Button button = scene.Buttons[name];
        // The first TextMeshProUGUI found is the "Label" child that Scene.AddButton adds.
        // Stripping tags turns "<b>Length</b>" into "Length".
        string label = Regex.Replace(button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text, "<[^>]*>", string.Empty);
        // Lines are trimmed, and blank lines or lines starting with "---" are dropped.
        // "Length\n---\n50" becomes "Length 50".
        label = string.Join(" ", label.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("---")));
        // An inactive button shows " (hidden)" whether or not it is interactable. Only an active,
        // non-interactable one shows " (off)".
        return name + (label.Length > 0 ? " " + label : string.Empty) + (!button.gameObject.activeSelf ? " (hidden)" : button.interactable ? string.Empty : " (off)");
    }
}
