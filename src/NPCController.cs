using UnityEngine;
using TMPro;

/// <summary>
/// One per NPC; GameManager sets its request, and this shows it in the bubble and times the trade.
/// </summary>
public class NPCController : MonoBehaviour
{
    public int npcID;
    public NPCType npcType;
    public bool isSpecial;
    public ItemType currentRequest;
    public int currentRequestCount;
    public float timeRemaining;
    public bool itemsOwned;
    public int attempts;
    public TextMeshProUGUI itemRequestingText;
    public ItemManager itemRequesting;

    void Update()
    {
        // A new request shows in the empty bubble: the reverse of what TradeSuccessful and
        // TradeFailed clear.
        if (currentRequestCount != 0 && itemRequesting.activeItem == null)
        {
            itemRequestingText.text = currentRequestCount.ToString();
            itemRequesting.activeItem = itemRequesting.itemObjects[currentRequest];
            itemRequesting.activeItem.SetActive(true);
            itemRequesting.transform.parent.gameObject.SetActive(true);
        }

        // The clock only runs while trading with this NPC and no dialogue shows; the special
        // request has no time limit.
        GameManager manager = GameManager.Instance;
        if (!isSpecial && currentRequestCount != 0 && manager.inTrade && manager.tradingWithNPC == npcID && !manager.showingDialogue)
        {
            timeRemaining -= Time.deltaTime;
            if (timeRemaining <= 0f)
            {
                manager.TradeFailed();
            }
        }
    }

    /// <summary>
    /// Counts a failed trade; at 2 GameManager gives no new request.
    /// </summary>
    public void IsUpset()
    {
        attempts++;
    }

    public void Success()
    {
        // Counts what is fillable first, so the next request stays tradeable.
        GameManager.Instance.AssignTradeRequest(this, true);
    }
}
