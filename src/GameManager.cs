using System;
using UnityEngine;

/// <summary>
/// Class that runs the time of the day, holds the sea depth and whether ads are removed.
/// </summary>
public class GameManager : SingletonMB<GameManager>
{
    /// <summary>
    /// Raised each time <see cref="CurrentDayTime"/> changes.
    /// </summary>
    public event Action ChangedDaytime;

    /// <summary>
    /// Current time of the day: 0 dawn, 1 day, 2 sunset, 3 night.
    /// </summary>
    public int CurrentDayTime { get; private set; }

    /// <summary>
    /// Depth of the sea floor, as a negative number of meters.
    /// </summary>
    public int MaxDepth => maxDepth;

    /// <summary>
    /// True once the no-ads product is bought or restored, kept across restarts.
    /// </summary>
    public static bool NoAdVersion
    {
        get { return PlayerPrefs.GetInt("NoAdVersion") == 1; }
        set { PlayerPrefs.SetInt("NoAdVersion", value ? 1 : 0); }
    }

    [SerializeField]
    private int maxDepth = -100;
    /// <summary>
    /// Seconds each time of the day lasts, in order dawn, day, sunset, night.
    /// </summary>
    [SerializeField]
    private float[] daytimeLengths = { 60f, 60f, 60f, 60f };

    private float daytimeElapsed;

    /// <summary>
    /// Show the money earned while the player was away.
    /// </summary>
    protected void Start()
    {
        if (DataManager.Instance.GetOfflineEarnings() > 0)
            UIManager.Instance.ShowOfflineEarnings();
    }

    /// <summary>
    /// Advance the time of the day.
    /// </summary>
    protected void Update()
    {
        daytimeElapsed += Time.deltaTime;
        if (daytimeElapsed < daytimeLengths[CurrentDayTime])
            return;

        daytimeElapsed -= daytimeLengths[CurrentDayTime];
        CurrentDayTime = (CurrentDayTime + 1) % daytimeLengths.Length;
        ChangedDaytime?.Invoke();
    }
}
