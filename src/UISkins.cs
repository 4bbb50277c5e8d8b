using UnityEngine;

/// <summary>
/// UI of the skins, held by <see cref="UIManager"/>.
/// </summary>
public class UISkins : MonoBehaviour
{
}
