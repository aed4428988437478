/*
 * Holds the trading game's shared state as a singleton: the inventory list, the spawned NPCs,
 * stage progression, the dialogue bubbles, and the bag view with its music switch. Start seeds the
 * inventory and spawns one NPC per spawn point. NPC 0 gets the special winning request and the
 * others get random ones. The public TradeSuccessful and TradeFailed clear the NPC at
 * tradingWithNPC, recount fillable requests and show blocking dialogue. That dialogue stores a
 * callback name, which is invoked 0.5 s after it is hidden. totalOwned, the count of fillable
 * requests, steers AssignTradeRequest and OfferReward so that some trade stays possible.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using Rewired;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[HideMonoScript]
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the first manager; ItemManager and others reach the game state through it.
    /// </summary>
    [HideInInspector] public static GameManager Instance;

    [Title("Flags")]
    [Space(10)] public bool inBagView;
    /// <summary>
    /// While set, opening or closing the bag swaps the music; closing the bag always clears it.
    /// </summary>
    public bool inTrade;
    /// <summary>
    /// While set, Update returns at once, so bag changes and the idle reminder timer wait until the
    /// dialogue is hidden.
    /// </summary>
    public bool showingDialogue;
    /// <summary>
    /// Set when the special NPC's trade succeeds; EndTradeSuccess then loads the Win scene.
    /// </summary>
    public bool gameWin;

    [Title("Scene Objects")]
    [Space(10)] public GameObject bagView;
    public GameObject Player;
    public Transform[] npcSpawnPoints;
    /// <summary>
    /// Index matches the spawn point index and each NPC's npcID; tradingWithNPC indexes into it.
    /// </summary>
    [ReadOnly] public GameObject[] npcs;

    [Title("General UI")]
    [Space(10)] public ItemManager highlightedItem;
    public TextMeshProUGUI highlightedItemName;
    [Space(5)] public GameObject textBubble;
    public TextMeshProUGUI textDialogue;
    [Space(5)] public GameObject subtleTextBubble;
    public TextMeshProUGUI subtleTextDialogue;

    [Title("Music")]
    [Space(10)] [SerializeField] private FMODUnity.StudioEventEmitter BGM;
    [SerializeField] private FMODUnity.StudioEventEmitter PuzzleBGM;

    [Title("Prefabs")]
    [Space(10)] public GameObject itemPrefab;
    [LabelText("NPC Prefab")] public GameObject npcPrefab;

    [Title("General Settings")]
    [Space(10)] public Stage[] stages;
    [Space(5)]
    [LabelText("Start With")] [SuffixLabel("Items")] public int startWith;
    /// <summary>
    /// Seconds given to each new request; drops by 5 at every stage advance.
    /// </summary>
    [LabelText("Trade Time")] [SuffixLabel("Seconds")] public float tradeTime;

    [Title("General Data")]
    [Space(10)] [ReadOnly] public int totalOwned;
    [ReadOnly] public int currentStage;
    [ReadOnly] public int successfulTrades;
    [ReadOnly] public int tradingWithNPC;
    /// <summary>
    /// Seconds spent outside the bag view since the last reminder or since the bag closed.
    /// </summary>
    private float timeSinceLastBagCheck = 0f;
    /// <summary>
    /// The special NPC's requested item; guaranteed requests never use it.
    /// </summary>
    [HideInInspector] public ItemType specialItem;

    [Title("Player Inventory", "Keeps track of all the items the player has collected.")]
    [Space(10)] [ReadOnly] public List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// Name of a method on this class to invoke after the dialogue hides; empty means none.
    /// </summary>
    private string currentDialogueCallback = string.Empty;

    void Awake()
    {
        if (Instance == null){
            Instance = this;
        } else if (Instance != this)
        {
            // A second manager removes itself so Instance stays unique across scene loads.
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

        // Global physics setting: raycasts and other queries also hit trigger colliders.
        Physics.queriesHitTriggers = true;

        Application.targetFrameRate = 60;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Start()
    {
        // For example, startWith 3 adds three random stage-0 items.
        while(startWith != 0)
        {
            // Always the easiest item
            items.Add(stages[0].types[UnityEngine.Random.Range(0, stages[0].types.Length)]);
            startWith--;
        }

        int index = 0;
        npcs = new GameObject[npcSpawnPoints.Length];
        foreach (Transform spawnPoint in npcSpawnPoints)
        {
            // Spawned as a sibling of the spawn point, under the same parent.
            npcs[index] = Instantiate(npcPrefab, spawnPoint.position, Quaternion.identity, spawnPoint.parent);
            npcs[index].GetComponent<NPCController>().npcID = index;
            // The first spawn point always hosts the special winning NPC.
            if (index == 0)
            {
                SpecialAssignTradeRequest(npcs[index].GetComponent<NPCController>());
            } else
            {
                AssignTradeRequest(npcs[index].GetComponent<NPCController>());
            }
            index++;
        }
    }

    void Update()
    {
        if (Instance.showingDialogue) { return; }
        // Acts only when the flag and the bag's active state differ, so each change runs once.
        if (inBagView && !bagView.activeSelf)
        {
            if (inTrade)
            {
                // Turn on puzzle background music
                PuzzleBGM.Play();
                BGM.Stop();
            }
            bagView.SetActive(true);
        } else if (!inBagView && bagView.activeSelf)
        {
            if (inTrade)
            {
                // Turn on background music
                PuzzleBGM.Stop();
                BGM.Play();

            }
            bagView.SetActive(false);
            // Closing the bag always ends the trade and restarts the reminder timer.
            Instance.inTrade = false;
            timeSinceLastBagCheck = 0f;
        }

        if (!inBagView)
        {
            timeSinceLastBagCheck += Time.deltaTime;
            // After 60 s outside the bag, shows a reminder for 5 s.
            if (timeSinceLastBagCheck >= 60f){
                timeSinceLastBagCheck = 0f;
                ShowSubtleDialogue("I should probably head to the next trade...", 5f);
            }
        }
    }

    /// <summary>
    /// Fades the subtle bubble in over 0.25 s. A zero countdown leaves it up until hidden. The
    /// timed hide goes through HideMinorDialogue, which shares this bubble, so it also clears
    /// showingDialogue and fires any stored callback.
    /// </summary>
    public void ShowSubtleDialogue(string textToShow = "", float countdown = 0f)
    {
        // Stops an earlier countdown from cutting off the new text.
        CancelInvoke("HideMinorDialogue");
        // Snaps any running fade to its end before starting a new one.
        subtleTextBubble.GetComponent<CanvasGroup>().DOComplete();
        subtleTextBubble.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
        subtleTextDialogue.text = textToShow;
        if (countdown != 0f)
        {
            Invoke("HideMinorDialogue", countdown);
        }
    }

    /// <summary>
    /// Hides the subtle bubble at once, without touching showingDialogue or the stored callback.
    /// </summary>
    public void HideSubtleDialogue()
    {
        subtleTextBubble.GetComponent<CanvasGroup>().DOComplete();
        subtleTextBubble.GetComponent<CanvasGroup>().alpha = 0f;
        Canvas.ForceUpdateCanvases();
        subtleTextDialogue.text = string.Empty;
    }

    /// <summary>
    /// Shows blocking text in the subtle bubble: showingDialogue pauses Update until
    /// HideMinorDialogue runs, and the callback waits for that hide.
    /// </summary>
    public void ShowMinorDialogue(string textToShow = "", string callbackOnComplete = "")
    {
        CancelInvoke("HideMinorDialogue");
        // Hides earlier text first; this also schedules any callback still stored from a previous
        // dialogue.
        HideMinorDialogue();
        subtleTextBubble.GetComponent<CanvasGroup>().DOComplete();
        subtleTextBubble.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
        subtleTextDialogue.text = textToShow;
        showingDialogue = true;
        // The hide above already cleared the stored name, so an empty argument means no callback.
        if (callbackOnComplete != string.Empty)
        {
            currentDialogueCallback = callbackOnComplete;
        }
    }

    /// <summary>
    /// Clears the blocking flag, hides the bubble instantly and invokes the stored method by name
    /// after 0.5 s.
    /// </summary>
    public void HideMinorDialogue()
    {
        showingDialogue = false;
        subtleTextBubble.GetComponent<CanvasGroup>().DOComplete();
        subtleTextBubble.GetComponent<CanvasGroup>().alpha = 0f;
        Canvas.ForceUpdateCanvases();
        subtleTextDialogue.text = string.Empty;
        if (currentDialogueCallback != string.Empty)
        {
            Invoke(currentDialogueCallback, 0.5f);
            currentDialogueCallback = string.Empty;
        }
    }

    /// <summary>
    /// Same as ShowMinorDialogue but uses the main text bubble; it still hides the subtle bubble
    /// first.
    /// </summary>
    public void ShowDialogue(string textToShow = "", string callbackOnComplete = "")
    {
        CancelInvoke("HideMinorDialogue");
        HideMinorDialogue();
        textBubble.GetComponent<CanvasGroup>().DOComplete();
        textBubble.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
        textDialogue.text = textToShow;
        showingDialogue = true;
        if (callbackOnComplete != string.Empty)
        {
            currentDialogueCallback = callbackOnComplete;
        }
    }

    /// <summary>
    /// Hides the main bubble, with the same flag and callback handling as HideMinorDialogue.
    /// </summary>
    public void HideDialogue()
    {
        showingDialogue = false;
        textBubble.GetComponent<CanvasGroup>().DOComplete();
        textBubble.GetComponent<CanvasGroup>().alpha = 0f;
        Canvas.ForceUpdateCanvases();
        textDialogue.text = string.Empty;
        if (currentDialogueCallback != string.Empty)
        {
            Invoke(currentDialogueCallback, 0.5f);
            currentDialogueCallback = string.Empty;
        }
    }

    /// <summary>
    /// Sets the NPC's request, count and timer; checkCount refreshes totalOwned first.
    /// </summary>
    public void AssignTradeRequest(NPCController npc, bool checkCount = false)
    {
        if (checkCount) { CountOwned(); }
        // With no request the player can currently fill, this one is built from the inventory so
        // at least one trade stays possible; that needs a held item other than the special one.
        if (totalOwned == 0 && items.Exists(i => i != specialItem))
        {
            // Make this guaranteed to be tradeable, and make it so we can not assign more than is in the inventory
            ItemType itemToAssign = items[UnityEngine.Random.Range(0, items.Count)];
            // Keep matching if it's the same as special
            while(itemToAssign == specialItem)
            {
                itemToAssign = items[UnityEngine.Random.Range(0, items.Count)];
            }
            npc.currentRequest = itemToAssign;
            // Count is capped by what is held: with 3 matching items, Range(1, min(6, 4)) gives 1
            // to 3, so the request is always fillable.
            npc.currentRequestCount = UnityEngine.Random.Range(1, Mathf.Min(6, items.FindAll(i => i.Equals(npc.currentRequest)).Count + 1));
            // The new request counts as fillable at once.
            totalOwned++;
        }
        else
        {
            // Requests drawn from a stage chosen by RandomStage, with a count of 1 to 5; the
            // inventory may not cover them.
            int stageToTake = RandomStage();
            npc.currentRequest = stages[stageToTake].types[UnityEngine.Random.Range(0, stages[stageToTake].types.Length)];
            npc.currentRequestCount = UnityEngine.Random.Range(1, 6);
        }
        // Every request starts with the full trade time.
        npc.timeRemaining = tradeTime;
    }

    /// <summary>
    /// A YarnBall NPC asks for yarn and any other NPC type asks for a tennis ball, always 8 of
    /// them; winning the game needs this trade.
    /// </summary>
    private void SpecialAssignTradeRequest(NPCController npc)
    {
        if (npc.npcType == NPCType.YarnBall)
        {
            npc.currentRequest = ItemType.Yarn;
        } else
        {
            npc.currentRequest = ItemType.TennisBall;
        }
        specialItem = npc.currentRequest;
        npc.currentRequestCount = 8;
        npc.isSpecial = true;
    }

    /// <summary>
    /// Rewards a successful trade, adding items to the open bag view too. When no request is
    /// fillable, it tops up the first open, non-special NPC request for another item instead of
    /// giving random items.
    /// </summary>
    private void OfferReward(ItemType allExcept, bool checkCount = false)
    {
        if (checkCount){ CountOwned(); }
        bool removeFromRequest = false;
        if (totalOwned == 0)
        {
            // Check for orphan items (avoid a stalemate) - We will randomly assign 1-10 others per successful trade
            foreach (GameObject npcObj in npcs)
            {
                NPCController npc = npcObj.GetComponent<NPCController>();
                if (npc.currentRequestCount != 0 && !npc.isSpecial && npc.currentRequest != allExcept)
                {
                    removeFromRequest = true;
                    // For example, a request for 3 gives 3 to 7 of that item, enough to fill it.
                    int amount = npc.currentRequestCount + UnityEngine.Random.Range(0,5);
                    while(amount != 0)
                    {
                        amount--;
                        items.Add(npc.currentRequest);
                        if (inBagView)
                        {
                            bagView.GetComponent<BagController>().AddItem(npc.currentRequest);
                        }
                    }
                    // Only one NPC's request is topped up per reward.
                    break;
                }
            }
        }
        if (!removeFromRequest)
        {
            // The integer Range gives 1 to 9 random items.
            for (int i = UnityEngine.Random.Range(1, 10); i > 0; i--) {
                ItemType newItem = RandomReward();
                // Rerolls so the item just traded is never given back.
                while(newItem == allExcept)
                {
                    newItem = RandomReward();
                }
                items.Add(newItem);
                if (inBagView)
                {
                    bagView.GetComponent<BagController>().AddItem(newItem);
                }
            }
        }
    }

    /// <summary>
    /// Higher stages shift rewards toward harder items. Stage 1: 25% stage 0, 75% stage 1. Stage 2:
    /// 12.5%, 37.5%, 50%. Stage 3: 12.5%, 12.5%, 25%, 50%. Any other stage returns Apple.
    /// </summary>
    private ItemType RandomReward()
    {
        float value = UnityEngine.Random.value;
        ItemType reward = ItemType.Apple;
        switch (currentStage)
        {
            case 0:
                reward = stages[0].types[UnityEngine.Random.Range(0, stages[0].types.Length)];
                break;
            case 1:
                if (value <= 0.25f)
                {
                    reward = stages[0].types[UnityEngine.Random.Range(0, stages[0].types.Length)];
                } else
                {
                    reward = stages[1].types[UnityEngine.Random.Range(0, stages[1].types.Length)];
                }
                break;
            case 2:
                if (value <= 0.125f)
                {
                    reward = stages[0].types[UnityEngine.Random.Range(0, stages[0].types.Length)];
                } else if (value > 0.125f && value <= 0.5f)
                {
                    reward = stages[1].types[UnityEngine.Random.Range(0, stages[1].types.Length)];
                } else
                {
                    reward = stages[2].types[UnityEngine.Random.Range(0, stages[2].types.Length)];
                }
                break;
            case 3:
                if (value <= 0.125f)
                {
                    reward = stages[0].types[UnityEngine.Random.Range(0, stages[0].types.Length)];
                } else if (value > 0.125f && value <= 0.25f)
                {
                    reward = stages[1].types[UnityEngine.Random.Range(0, stages[1].types.Length)];
                } else if (value > 0.25f && value <= 0.5f)
                {
                    reward = stages[2].types[UnityEngine.Random.Range(0, stages[2].types.Length)];
                } else {
                    reward = stages[3].types[UnityEngine.Random.Range(0, stages[3].types.Length)];
                }
                break;
        }

        return reward;
    }

    /// <summary>
    /// Picks which stage a random request draws from. Stage 0 always gives 0, stage 1 gives 0 or 1
    /// evenly, and stages 2 and 3 give 0, 1 or 2 at 25%, 25% and 50%. Requests never come from
    /// stage 3.
    /// </summary>
    private int RandomStage()
    {
        float value = UnityEngine.Random.value;
        int stage = 0;
        switch (currentStage)
        {
            case 0:
                stage = 0;
                break;
            case 1:
                if (value <= 0.5f)
                {
                    stage = 0;
                }
                else
                {
                    stage = 1;
                }
                break;
            case 2:
            case 3:
                if (value <= 0.25f)
                {
                    stage = 0;

                }
                else if (value > 0.25f && value <= 0.5f)
                {
                    stage = 1;
                }
                else
                {
                    stage = 2;
                }
                break;
        }
        return stage;
    }

    /// <summary>
    /// An NPC counts as fillable when the inventory holds at least its requested count of its item;
    /// cleared requests (count 0) never count.
    /// </summary>
    private void CountOwned()
    {
        // Every NPC's flag is reset first so it reflects the current inventory; for example, a
        // request for 3 apples with 2 held stays false.
        totalOwned = 0;
        foreach (GameObject npcObj in npcs)
        {
            NPCController npc = npcObj.GetComponent<NPCController>();
            npc.itemsOwned = false;
            if (npc.currentRequestCount != 0 && items.Contains(npc.currentRequest) && items.FindAll(i => i.Equals(npc.currentRequest)).Count >= npc.currentRequestCount)
            {
                npc.itemsOwned = true;
                totalOwned++;
            }
        }
    }

    /// <summary>
    /// The order matters: the stage advances, the win is checked, the request is cleared, a reward
    /// is given and requests are recounted, then dialogue plays whose hide runs EndTradeSuccess.
    /// </summary>
    public void TradeSuccessful()
    {
        totalOwned--;
        successfulTrades++;
        // Advances at most one stage per trade; for example, at stage 0 it reaches stage 1 once
        // successfulTrades hits stages[1].tradesToUnlock, and tradeTime drops by 5.
        if (stages.Length > currentStage + 1 && successfulTrades >= stages[currentStage + 1].tradesToUnlock)
        {
            tradeTime -= 5f;
            currentStage++;
        }

        // If special trade, WIN!
        if (npcs[tradingWithNPC].GetComponent<NPCController>().isSpecial)
        {
            gameWin = true;
        }

        // Clear this trade
        npcs[tradingWithNPC].GetComponent<NPCController>().currentRequestCount = 0;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemsOwned = false;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequestingText.text = string.Empty;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.transform.parent.gameObject.SetActive(false);
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.activeItem.SetActive(false);
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.activeItem = null;

        // Random reward
        OfferReward(npcs[tradingWithNPC].GetComponent<NPCController>().currentRequest);

        // Reassess trade requests
        CountOwned();

        // End with some dialogue
        string[] possibleEndings = new string[]{
                                        "Looks like this trade was successful! Time to move on.",
                                        "Woo! I did it! On to the next one.",
                                        "Sweet, I got them what they needed. Let's go!",
                                        "All done! I should check with the others."
                                        };
        ShowMinorDialogue(possibleEndings[UnityEngine.Random.Range(0, possibleEndings.Length)], "EndTradeSuccess");
    }

    /// <summary>
    /// Clears the NPC's request like a success, but gives no reward or progress; hiding its
    /// dialogue runs EndTradeUpset.
    /// </summary>
    public void TradeFailed()
    {
        totalOwned--;
        // Clear this trade
        npcs[tradingWithNPC].GetComponent<NPCController>().currentRequestCount = 0;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemsOwned = false;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequestingText.text = string.Empty;
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.transform.parent.gameObject.SetActive(false);
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.activeItem.SetActive(false);
        npcs[tradingWithNPC].GetComponent<NPCController>().itemRequesting.activeItem = null;

        // Reassess trade requests, so the next request stays tradeable
        CountOwned();

        string[] possibleEndings = new string[]{
                                        "Yikes! I guess I took too long.",
                                        "Shoot, I should have been faster.",
                                        "Darn, I guess I wasn't fast enough.",
                                        "Uh oh! Looks like they lost their patience."
                                        };
        
        ShowMinorDialogue(possibleEndings[UnityEngine.Random.Range(0, possibleEndings.Length)], "EndTradeUpset");
    }

    private void EndTradeUpset()
    {
        // A new request follows unless attempts equals 2; either way the bag closes, which also
        // ends inTrade on the next Update.
        npcs[tradingWithNPC].GetComponent<NPCController>().IsUpset();
        if (npcs[tradingWithNPC].GetComponent<NPCController>().attempts != 2)
        {
            AssignTradeRequest(npcs[tradingWithNPC].GetComponent<NPCController>());
        }
        inBagView = false;
    }

    /// <summary>
    /// Closes the bag, then loads the Win scene if the special trade was just completed.
    /// </summary>
    private void EndTradeSuccess()
    {
        inBagView = false;
        npcs[tradingWithNPC].GetComponent<NPCController>().Success();
        if (gameWin)
        {
            // WIN SCREEN!
            SceneManager.LoadSceneAsync("Win", LoadSceneMode.Single);  
        }
    }
}
