using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On GameManager.bagView: while open, the bag holds one item object per inventory entry.
/// </summary>
public class BagController : MonoBehaviour
{
    private List<GameObject> spawned = new List<GameObject>();

    void OnEnable()
    {
        foreach (ItemType type in GameManager.Instance.items)
        {
            AddItem(type);
        }
    }

    void OnDisable()
    {
        // The next opening spawns the items anew from the list, so the bag stays in step with it.
        foreach (GameObject item in spawned)
        {
            Destroy(item);
        }
        spawned.Clear();
    }

    public void AddItem(ItemType type)
    {
        // Scattered around the bag's centre so the items don't spawn inside each other.
        Vector3 offset = new Vector3(Random.Range(-1f, 1f), 0.5f, Random.Range(-1f, 1f));
        GameObject item = Instantiate(GameManager.Instance.itemPrefab, transform.position + offset, Quaternion.identity, transform);
        item.GetComponent<ItemManager>().AssignType(type);
        spawned.Add(item);
    }
}
