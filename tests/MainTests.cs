/*
 * Drives the Main scene through the shared GameManager and checks its start-up state, the bag view
 * and music swap, the idle reminder and the dialogue timing. Each test steps frames and reads the
 * printed console output. Each test loads Main afresh through Load, which steps two frames so that
 * Start has run and the NPCs have shown their requests before any assertion.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainTests : SceneTest
{
    [Fact]
    public void StartGivesStageZeroItemsAndOneRequestingNpcPerSpawnPoint()
    {
        Load("Main");
        // Distinct collapses the starting list to its types, so this checks that every starting
        // item is an apple; the next line checks there are five of them.
        Assert.Equal(new[] { ItemType.Apple }, manager.items.Distinct());
        Assert.Equal(5, manager.items.Count);
        Assert.Equal(3, manager.npcs.Length);
        // Spawn point 0 holds the special NPC, whose fixed request is eight yarn; the loop below
        // allows it a count up to 8, while the others stay within 1 to 5.
        Assert.True(Npc(0).isSpecial);
        Assert.Equal((ItemType.Yarn, 8), (Npc(0).currentRequest, Npc(0).currentRequestCount));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(i, Npc(i).npcID);
            Assert.InRange(Npc(i).currentRequestCount, 1, i == 0 ? 8 : 5);
            // The request display must have activated the model keyed by the requested type, and
            // the count label must read the same number.
            Assert.Same(Npc(i).itemRequesting.itemObjects[Npc(i).currentRequest], Npc(i).itemRequesting.activeItem);
            Assert.True(Npc(i).itemRequesting.activeItem.activeInHierarchy);
            Assert.Equal(Npc(i).currentRequestCount.ToString(), Npc(i).itemRequestingText.text);
        }

        // A second load keeps the first GameManager; the new one destroys itself.
        GameManager first = manager;
        // Two steps let the asynchronous load finish and the duplicate manager run before Instance
        // is compared.
        SceneManager.LoadSceneAsync("Main", LoadSceneMode.Single);
        Host.Step(2);
        Assert.Same(first, GameManager.Instance);
        // Comparing a Unity object with != null uses Unity's overloaded equality, so this also
        // fails if the kept manager had been destroyed.
        Assert.True(first != null);
    }

    [Fact]
    public void BagOpensWithTheInventoryAndSwapsTheMusicOnlyDuringATrade()
    {
        Load("Main");
        // Clears what loading printed, so the next Shown holds only what the bag toggle printed.
        Shown();
        manager.inTrade = true;
        manager.inBagView = true;
        Host.Step();
        // The bag holds one child per held item, spawned when the bag opens.
        Assert.Equal(manager.items.Count, manager.bagView.transform.childCount);
        Assert.Equal("Music on: PuzzleBGM\nMusic off: BGM\n", Shown());

        manager.inBagView = false;
        Host.Step();
        Assert.False(manager.bagView.activeSelf);
        Assert.False(manager.inTrade);
        Assert.Equal(0, manager.bagView.transform.childCount);
        // Closing the bag during a trade ends the trade and reverses the music swap.
        Assert.Equal("Music off: PuzzleBGM\nMusic on: BGM\n", Shown());

        manager.inBagView = true;
        Host.Step();
        Assert.True(manager.bagView.activeSelf);
        // While dialogue shows, clearing inBagView does not close the bag, and with no trade under
        // way no music change is printed.
        manager.showingDialogue = true;
        manager.inBagView = false;
        Host.Step();
        Assert.True(manager.bagView.activeSelf);
        Assert.DoesNotContain("Music", Shown());
    }

    [Fact]
    public void IdleReminderShowsAfterAMinuteOutsideTheBagForFiveSeconds()
    {
        Load("Main");
        // Wait converts seconds to frames at 60 per second, so 59 seconds is 3540 frames, one
        // second short of the reminder.
        Wait(59f);
        Assert.Equal(string.Empty, manager.subtleTextDialogue.text);
        Wait(1f);
        Assert.Equal("I should probably head to the next trade...", manager.subtleTextDialogue.text);
        Wait(5f);
        Assert.Equal(string.Empty, manager.subtleTextDialogue.text);
        // Once the five seconds pass, the bubble's CanvasGroup is faded fully out as well as
        // emptied.
        Assert.Equal(0f, manager.subtleTextBubble.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void DialogueFadesInAndItsCallbackRunsHalfASecondAfterTheHide()
    {
        Load("Main");
        // The second argument names a callback that runs after the dialogue is hidden; CountOwned
        // is seen here only through its effect on totalOwned.
        manager.ShowDialogue("Hello", "CountOwned");
        Wait(0.25f);
        Assert.Equal(1f, manager.textBubble.GetComponent<CanvasGroup>().alpha);
        Assert.True(manager.showingDialogue);

        // A sentinel value lets the test see the moment the callback rewrites totalOwned.
        manager.totalOwned = 99;
        manager.HideDialogue();
        Assert.Equal(string.Empty, manager.textDialogue.text);
        Assert.False(manager.showingDialogue);
        // 0.4 seconds is 24 frames, still inside the half-second delay; the further 0.1 seconds
        // brings the total to 30 frames, by which time the callback has run.
        Wait(0.4f);
        Assert.Equal(99, manager.totalOwned);
        Wait(0.1f);
        Assert.NotEqual(99, manager.totalOwned);

        // A new minor line hides the one before, which fires its stored callback.
        manager.ShowMinorDialogue("First", "CountOwned");
        manager.totalOwned = 99;
        // Showing a second minor line with no callback still fires the first line's callback half
        // a second later.
        manager.ShowMinorDialogue("Second");
        Assert.Equal("Second", manager.subtleTextDialogue.text);
        Wait(0.5f);
        Assert.NotEqual(99, manager.totalOwned);
    }
}
