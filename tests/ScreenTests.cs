/*
 * Checks that the Title and Win screens ignore input for their first second and then act on a
 * press, by loading Main or by quitting.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class ScreenTests : SceneTest
{
    [Fact]
    public void TitleIgnoresTheFirstSecondThenLoadsMain()
    {
        Load("Title");
        Press("Interact");
        // A press within the first second prints nothing beyond the scene load.
        Assert.Equal("Scene: Title\n", Shown());

        Wait(1f);
        TextMeshProUGUI loading = GameObject.Find("Loading").GetComponent<TextMeshProUGUI>();
        Press("Shuffle");
        // TeleType starts its reveal over; Main loads at the end of the frame.
        Assert.True(loading.maxVisibleCharacters < loading.text.Length);
        Assert.Contains("Loading: L O A D I N G . . .\nScene: Main", Shown());
        Host.Step(2);
        Assert.Equal(3, manager.npcs.Length);
    }

    [Fact]
    public void WinScreenQuitsOnAPressAfterTheFirstSecond()
    {
        bool quit = false;
        // Application.quitting is raised on quit, so the flag records whether the Win screen quit.
        Application.quitting += () => quit = true;
        Load("Win");
        Press("Pickup");
        Assert.False(quit);

        Wait(1f);
        Press("Pickup");
        Assert.True(quit);
    }
}
