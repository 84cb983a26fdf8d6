/*
 * Drives the SelectLevel scene through PlayerTest's Run commands and checks level paging, locked
 * buttons, starting a level and leaving with Escape. Pages hold ten buttons: page two starts at 11
 * and the last page shows 51 to 60. The level saved before loading decides which buttons are open.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests : PlayerTest
{
	/// <summary>
	/// A button counts as locked only if it has both the "lock" sprite and a Lock child; either one
	/// alone reads as unlocked.
	/// </summary>
	static bool Locked(int button) { return Get<Image>("Canvas/Level" + button).sprite.name == "lock" && Obj("Canvas/Level" + button + "/Lock") != null; }
	static string Number(int button) { return Get<Text>("Canvas/Level" + button + "/Text").text; }

	[Fact]
	public void PagesShowUnlockedAndLockedLevelsAndTheArrowsHideAtTheEnds()
	{
		// A saved value n leaves levels up to n + 1 open: here 11 and 12 are open and 13 is
		// locked, and in the next test 2 is open and 3 is locked.
		SaveController.SaveLevel(11);
		Run("load SelectLevel", "frames 1");
		Assert.Null(Obj("Canvas/LeftArrow"));
		Assert.False(Locked(1));
		Assert.Equal("1", Number(1));
		Run("send LevelSelector RightClick");
		Assert.Equal("11", Number(1));
		Assert.False(Locked(2));
		Assert.True(Locked(3));
		Assert.False(Get<Text>("Canvas/Level3/Text").enabled);
		// Five more clicks from page two reach page six. Its levels 51 to 60 are the last, because
		// the right arrow is gone there.
		for (int i = 0; i < 5; i++) Run("send LevelSelector RightClick");
		Assert.Equal("51", Number(1));
		Assert.Equal("60", Number(10));
		Assert.Null(Obj("Canvas/RightArrow"));
		Assert.NotNull(Obj("Canvas/LeftArrow"));
		for (int i = 0; i < 5; i++) Run("send LevelSelector LeftClick");
		Assert.Equal("1", Number(1));
		Assert.Null(Obj("Canvas/LeftArrow"));
	}

	[Fact]
	public void AnUnlockedLevelStartsTheGameAndALockedOneDoesNothing()
	{
		SaveController.SaveLevel(1);
		// Clicking the locked Level3 must leave the scene unchanged, which is checked after a
		// frame.
		Run("load SelectLevel", "frames 1", "send LevelSelector LevelClick Canvas/Level3", "frames 1");
		Assert.Equal("SelectLevel", Scene);
		Run("send LevelSelector LevelClick Canvas/Level2");
		// The second button stores 1, one less than its number, and the Loading overlay shows
		// before the scene changes.
		Assert.Equal(1, SaveController.GetSelectedLevel());
		Assert.NotNull(Obj("Canvas/Loading"));
		Run("frames 1");
		Assert.Equal("GameScene", Scene);
	}

	[Fact]
	public void EscapeGoesBackToTheGarage()
	{
		Run("load SelectLevel", "frames 1", "key Escape down", "frames 1");
		Assert.Equal("Garage", Scene);
	}
}
