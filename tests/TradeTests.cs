/*
 * Checks how GameManager picks NPC requests, rewards a successful trade, advances stages and
 * handles timeouts. Tests reshape manager.items and the NPC fields directly, then call
 * AssignTradeRequest or TradeSuccessful or let frames pass. They read the results back from the
 * NPC controllers and the manager's counters. They set totalOwned to steer between the branch
 * taken when no held item can fill a request and the one taken when one can.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TradeTests : SceneTest
{
    [Fact]
    public void RequestWithNothingFillableIsForAHeldTypeButNeverTheSpecialItem()
    {
        Load("Main");
        // Leaves two apples and adds twenty yarn, the special item, so apple is the only
        // non-special type held.
        manager.items.RemoveRange(2, 3);
        manager.items.AddRange(Enumerable.Repeat(ItemType.Yarn, 20));
        for (int i = 0; i < 50; i++)
        {
            manager.totalOwned = 0;
            // With totalOwned at zero, the request must be for a held non-special type, so apple,
            // for at most the two held, and totalOwned becomes 1.
            manager.AssignTradeRequest(Npc(1));
            Assert.Equal(ItemType.Apple, Npc(1).currentRequest);
            Assert.InRange(Npc(1).currentRequestCount, 1, 2);
            Assert.Equal(1, manager.totalOwned);
        }

        // With a fillable request left, the request comes from the stages open so far.
        manager.currentStage = 1;
        for (int i = 0; i < 50; i++)
        {
            manager.AssignTradeRequest(Npc(1));
            Assert.NotEqual(ItemType.TennisBall, Npc(1).currentRequest);
            Assert.InRange(Npc(1).currentRequestCount, 1, 5);
        }

        // Holding only the special item, the request comes from the stages instead.
        manager.items.RemoveAll(i => i != ItemType.Yarn);
        manager.totalOwned = 0;
        Assert.True(Task.Run(() => manager.AssignTradeRequest(Npc(1))).Wait(1000));
        // Falling back to the stages leaves totalOwned at zero.
        Assert.Equal(0, manager.totalOwned);
    }

    [Fact]
    public void SuccessfulTradeRewardsAdvancesTheStageAndAsksAgain()
    {
        Load("Main");
        manager.tradingWithNPC = 1;
        manager.inTrade = true;
        manager.inBagView = true;
        Host.Step();
        int held = manager.items.Count;
        // NPC 1 asked for apples; the trade clears its request and hides its bubble.
        manager.TradeSuccessful();
        Assert.Equal(0, Npc(1).currentRequestCount);
        Assert.False(Npc(1).itemRequesting.transform.parent.gameObject.activeSelf);
        // The only request was for apples, so the reward holds none.
        Assert.DoesNotContain(ItemType.Apple, manager.items.Skip(held));
        // The reward adds one to nine new items, and each is spawned into the open bag.
        Assert.InRange(manager.items.Count - held, 1, 9);
        Assert.Equal(manager.items.Count, manager.bagView.transform.childCount);
        // The first trade opens stage 1 and sets the trade time to 25 seconds.
        Assert.Equal((1, 25f), (manager.currentStage, manager.tradeTime));
        Assert.True(manager.showingDialogue);

        manager.HideMinorDialogue();
        // Hiding the success line schedules a callback that closes the bag, ends the trade and
        // gives NPC 1 a new request; 0.55 seconds covers its half-second delay.
        Wait(0.55f);
        Assert.False(manager.bagView.activeSelf);
        Assert.False(manager.inTrade);
        Assert.InRange(Npc(1).currentRequestCount, 1, 5);
        Assert.True(Npc(1).itemRequesting.activeItem.activeSelf);

        // Stage 2 opens only at its third trade.
        manager.TradeSuccessful();
        Assert.Equal((1, 25f), (manager.currentStage, manager.tradeTime));
        manager.HideMinorDialogue();
        Wait(0.55f);
        manager.TradeSuccessful();
        Assert.Equal((2, 20f), (manager.currentStage, manager.tradeTime));
    }

    [Fact]
    public void WithNothingFillableTheRewardSuppliesAnotherNpcsRequest()
    {
        Load("Main");
        manager.tradingWithNPC = 1;
        // A tennis-ball request on NPC 2, with totalOwned at 1, makes the reward supply that
        // request: only tennis balls, from its count of 3 up to 7.
        Npc(2).currentRequest = ItemType.TennisBall;
        Npc(2).currentRequestCount = 3;
        manager.totalOwned = 1;
        int held = manager.items.Count;
        manager.TradeSuccessful();
        Assert.All(manager.items.Skip(held), item => Assert.Equal(ItemType.TennisBall, item));
        Assert.InRange(manager.items.Count - held, 3, 7);
    }

    [Fact]
    public void TradingWithTheSpecialNpcLoadsTheWinScene()
    {
        Load("Main");
        // NPC 0 is the special NPC, so its trade sets gameWin and the hide callback loads Win.
        manager.tradingWithNPC = 0;
        manager.TradeSuccessful();
        Assert.True(manager.gameWin);
        manager.HideMinorDialogue();
        Wait(0.55f);
        Assert.Contains("Scene: Win", Shown());
    }

    [Fact]
    public void TradeTimesOutAndTheNpcGivesUpAfterTwoFailures()
    {
        Load("Main");
        manager.inTrade = true;
        // The special request has no time limit.
        Wait(1f);
        Assert.False(manager.showingDialogue);

        manager.tradingWithNPC = 1;
        // The first timeout comes at 30 seconds: nothing at 29.9, the failure dialogue by 30.1,
        // and the request cleared.
        Wait(29.9f);
        Assert.False(manager.showingDialogue);
        Wait(0.2f);
        Assert.True(manager.showingDialogue);
        Assert.Equal(0, Npc(1).currentRequestCount);

        manager.HideMinorDialogue();
        Wait(0.55f);
        // After one failure the NPC is counted once and asks again.
        Assert.Equal(1, Npc(1).attempts);
        Assert.True(Npc(1).itemRequesting.activeItem.activeSelf);

        // Cutting timeRemaining forces a second timeout; the second failure leaves the NPC with no
        // request and its bubble hidden.
        Npc(1).timeRemaining = 0.1f;
        Wait(0.2f);
        manager.HideMinorDialogue();
        Wait(0.55f);
        Assert.Equal((2, 0), (Npc(1).attempts, Npc(1).currentRequestCount));
        Assert.False(Npc(1).itemRequesting.transform.parent.gameObject.activeSelf);

        // With nothing left to fill, the next timed-out NPC asks for what the player holds.
        manager.items.RemoveRange(1, 4);
        manager.tradingWithNPC = 2;
        Npc(2).timeRemaining = 0.1f;
        Wait(0.2f);
        manager.HideMinorDialogue();
        Wait(0.55f);
        Assert.Equal((1, 1), (Npc(2).currentRequestCount, manager.totalOwned));
    }
}
