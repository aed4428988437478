/*
 * Exercises the per-object components of Main: an item in the bag, the foot that puffs and plays a
 * footstep sound, and the overlay camera. Each test reads state straight off the components after
 * stepping frames, and matches the printed sound and name lines from the console.
 */
using UnityEngine;
using Xunit;

public class PartsTests : SceneTest
{
    /// <summary>
    /// Reads the first material colour of the item's visible model, which Highlight tints.
    /// </summary>
    private static Color Colour(ItemManager item) => item.activeItem.GetComponent<MeshRenderer>().materials[0].color;

    [Fact]
    public void BagItemHighlightsPicksUpDropsAndLands()
    {
        Load("Main");
        manager.inBagView = true;
        Host.Step();
        ItemManager item = manager.bagView.transform.GetChild(0).GetComponent<ItemManager>();
        Assert.Same(item.itemObjects[ItemType.Apple], item.activeItem);
        Assert.True(item.activeItem.activeSelf);
        // A freshly spawned bag item is launched upward, so after one step its vertical velocity
        // is positive.
        Assert.True(item.rigidBody.velocity.y > 0f);

        // Highlighting mirrors the item into the manager's highlighted display and prints its name
        // in capitals.
        item.Highlight();
        Assert.Contains("Highlighted Name: APPLE!", Shown());
        Assert.True(manager.highlightedItem.itemObjects[ItemType.Apple].activeSelf);
        Assert.Equal(new Color(1, 1, 1, 1), Colour(item));
        // Passing true undoes the highlight: the tint drops to half grey and the display and name
        // clear.
        item.Highlight(true);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), Colour(item));
        Assert.Null(manager.highlightedItem.activeItem);
        Assert.Equal(string.Empty, manager.highlightedItemName.text);

        Vector3 start = item.transform.position;
        item.Pickup();
        Wait(0.2f);
        // While held, the item shrinks to half scale, turns kinematic and stops colliding.
        Assert.Equal(Vector3.one / 2f, item.transform.localScale);
        Assert.True(item.rigidBody.isKinematic);
        Assert.False(item.GetComponent<BoxCollider>().enabled);
        Assert.Contains("Sound: event:/Grab", Shown());

        // Moving the item away shows that a drop returns it to where it was picked up, not to
        // where it now is.
        item.transform.position = new Vector3(3f, 3f, 3f);
        item.Pickup(false);
        Wait(0.2f);
        Assert.False(item.GetComponent<BoxCollider>().enabled);
        // The collider stays off through the 0.2-second return and is back on shortly after.
        Wait(0.05f);
        Vector3 back = item.transform.position - start;
        Assert.Equal(Vector3.one, item.transform.localScale);
        // Compares the squared distance with 1e-6, so the item must be back within 0.001 units of
        // its start.
        Assert.True(back.x * back.x + back.y * back.y + back.z * back.z < 1e-6f);
        Assert.True(item.GetComponent<BoxCollider>().enabled && item.rigidBody.useGravity && !item.rigidBody.isKinematic);

        item.AnimateToGround();
        Assert.True(item.dropped);
        Wait(0.5f);
        // Landing puts the item 0.1 above the bag's origin, checked to four decimal places.
        Assert.Equal(manager.bagView.transform.position.y + 0.1f, item.transform.position.y, 4);
    }

    [Fact]
    public void FootstepPuffsAndSoundsByTheGroundBelow()
    {
        Load("Main");
        FootFarts foot = GameObject.Find("Foot").GetComponent<FootFarts>();
        // At its starting position the foot spawns a puff from a prefab.
        foot.FootFart();
        Assert.NotNull(GameObject.Find("Fart(Clone)"));
        // At x 10, a height of 0.05 gives the grass sound and 0.3 gives the dirt sound, the last
        // two lines printed.
        foot.transform.position = new Vector3(10f, 0.05f, 0f);
        foot.FootFart();
        foot.transform.position = new Vector3(10f, 0.3f, 0f);
        foot.FootFart();
        Assert.EndsWith("Sound: event:/Grass Footstep\nSound: event:/Dirt Footstep\n", Shown());
    }

    [Fact]
    public void OverlayCameraMatchesThePlayersFieldOfView()
    {
        Load("Main");
        // The overlay camera picks up the player's new field of view within one step.
        manager.Player.GetComponent<Camera>().fieldOfView = 40f;
        Host.Step();
        Assert.Equal(40f, GameObject.Find("Overlay Camera").GetComponent<Camera>().fieldOfView);
    }
}
