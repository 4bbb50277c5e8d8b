using UnityEngine;

/// <summary>
/// UI of the loot box, held by <see cref="UIManager"/>.
/// </summary>
public class UILootBox : MonoBehaviour
{
}
