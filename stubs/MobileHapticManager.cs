// Stand-in for the haptic plug-in (no device here): each vibration is printed.
using UnityEngine;

public class MobileHapticManager
{
    public enum E_FeedBackType
    {
        ImpactMedium,
        ImpactHeavy
    }

    public static MobileHapticManager Instance { get; } = new MobileHapticManager();

    public void Vibrate(E_FeedBackType type)
    {
        Debug.Log("haptic: " + type);
    }
}
