using UnityEngine;
using Xunit;

public class PlayerTests : GameTest {
    [Fact]
    public void StartEquipsThePlayerAndPlacesItAtTheEntryPoint() {
        Assert.Equal("hand", player.GetGlove().id);
        Assert.Equal("head", player.GetHat().id);
        Assert.Equal("cudgel", player.GetWeapon().id);
        Assert.Equal("cudgel", player.weaponParent.GetChild(0).name);
        Assert.False(Cursor.visible);
        Assert.True(player.transform.position == GameScenes.Find("Entry").transform.position);
    }
}
