using System;
using UnityEngine;

/// <summary>
/// Class that holds the player's money and upgrades, kept in PlayerPrefs.
/// </summary>
public class DataManager : SingletonMB<DataManager>
{
    /// <summary>
    /// Seconds <see cref="MoneyToShow"/> takes to roll to <see cref="Money"/>.
    /// </summary>
    [SerializeField]
    private float moneyRollTime = 0.3f;

    private long rollStart;
    private float rollElapsed;
    private int lineLengthLevel;
    private int lineStrengthLevel;
    private int idleLevel;

    /// <summary>
    /// Money the player has.
    /// </summary>
    public long Money { get; private set; }
    /// <summary>
    /// Money shown on the counter, rolling to <see cref="Money"/>.
    /// </summary>
    public long MoneyToShow { get; private set; }
    /// <summary>
    /// Baits the player has.
    /// </summary>
    public int BaitOwned { get; private set; }

    /// <summary>
    /// Length of the line in meters.
    /// </summary>
    public int LineLengthValue => 10 + 5 * lineLengthLevel;
    /// <summary>
    /// Price of the next level of line length.
    /// </summary>
    public long LineLengthPrice => Price(50, lineLengthLevel);
    /// <summary>
    /// Fish caught by one cast.
    /// </summary>
    public int LineStrengthValue => 1 + lineStrengthLevel;
    /// <summary>
    /// Price of the next level of line strength.
    /// </summary>
    public long LineStrengthPrice => Price(50, lineStrengthLevel);
    /// <summary>
    /// Price of the next bait.
    /// </summary>
    public long BaitPrice => Price(20, BaitOwned);
    /// <summary>
    /// Money earned per minute while the player is away.
    /// </summary>
    public long IdleValue => 10 + 10 * idleLevel;
    /// <summary>
    /// Price of the next level of money earned while away.
    /// </summary>
    public long IdlePrice => Price(100, idleLevel);

    private static long Price(long basePrice, int level)
    {
        return (long)Math.Round(basePrice * Math.Pow(1.5, level));
    }

    protected void Awake()
    {
        Money = long.Parse(PlayerPrefs.GetString("Money", "0"));
        MoneyToShow = rollStart = Money;
        lineLengthLevel = PlayerPrefs.GetInt("LineLength");
        lineStrengthLevel = PlayerPrefs.GetInt("LineStrength");
        idleLevel = PlayerPrefs.GetInt("Idle");
        BaitOwned = PlayerPrefs.GetInt("Bait");
        if (!PlayerPrefs.HasKey("Time"))
            SaveTime();
    }

    protected void Update()
    {
        rollElapsed += Time.deltaTime;
        MoneyToShow = rollStart + (long)((Money - rollStart) * Math.Min(1.0, rollElapsed / moneyRollTime));
    }

    protected void OnApplicationQuit()
    {
        SaveTime();
    }

    /// <summary>
    /// Add money to the player, or take it when <paramref name="amount"/> is negative.
    /// </summary>
    public void IncrementMoney(long amount)
    {
        Money += amount;
        PlayerPrefs.SetString("Money", Money.ToString());
        rollStart = MoneyToShow;
        rollElapsed = 0f;
    }

    /// <summary>
    /// Take the price from the money when the player can pay it.
    /// </summary>
    private bool Pay(long price)
    {
        if (Money < price)
            return false;

        IncrementMoney(-price);
        return true;
    }

    /// <summary>
    /// Buy one level of line length.
    /// </summary>
    public void IncrementLength()
    {
        if (Pay(LineLengthPrice))
            PlayerPrefs.SetInt("LineLength", ++lineLengthLevel);
    }

    /// <summary>
    /// Buy one level of line strength.
    /// </summary>
    public void IncrementStrength()
    {
        if (Pay(LineStrengthPrice))
            PlayerPrefs.SetInt("LineStrength", ++lineStrengthLevel);
    }

    /// <summary>
    /// Buy one bait.
    /// </summary>
    public void IncrementBait()
    {
        if (Pay(BaitPrice))
            PlayerPrefs.SetInt("Bait", ++BaitOwned);
    }

    /// <summary>
    /// Buy one level of money earned while away.
    /// </summary>
    public void IncrementIdle()
    {
        if (Pay(IdlePrice))
            PlayerPrefs.SetInt("Idle", ++idleLevel);
    }

    /// <summary>
    /// Money earned while away: whole minutes since the saved time times <see cref="IdleValue"/>.
    /// </summary>
    public long GetOfflineEarnings()
    {
        return (long)(DateTime.UtcNow - DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("Time")))).TotalMinutes * IdleValue;
    }

    /// <summary>
    /// Save now as the time the player left.
    /// </summary>
    public void SaveTime()
    {
        PlayerPrefs.SetString("Time", DateTime.UtcNow.ToBinary().ToString());
    }
}
