/*
 * Fills the gift dialog from an offer string and checks icons, texts and payments. Offers are
 * split on "<->", six fields each: type, title, description, coins, button text, then a final
 * field.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GiftTests : PlayerTest
{
	const string Offers = "download<->Get it<->Install the app<->300<->Install<->http://example.invalid/app<->video<->Watch<->Watch a video<->200<->Play<->unityads";

	[Fact]
	public void OffersAreFilledAndPaidByLinkOrByVideo()
	{
		Run("send Gift ShowGiftsDialog");
		Gift gift = Get<Gift>("Canvas/Gift");
		gift.SetData(Offers);
		Assert.Equal("icon_download", Get<Image>("Canvas/Gift/GiftDialog/Item1/Icon").sprite.name);
		Assert.Equal("icon_video", Get<Image>("Canvas/Gift/GiftDialog/Item2/Icon").sprite.name);
		Assert.Equal("Install the app", Get<Text>("Canvas/Gift/GiftDialog/Item1/Description").text);
		Assert.Equal("Play", Get<Text>("Canvas/Gift/GiftDialog/Item2/Button").text);

		// A link offer pays its 300 once, even when clicked twice.
		Run("send Gift Item1Click", "send Gift Item1Click");
		Assert.Equal(300, SaveController.GetPoints());
		Assert.NotNull(Obj("Canvas/Gift/AwardedPanel"));
		// A video offer pays nothing on click; only VideoRewarded adds its 200.
		Run("send Gift HideAwardedDialog", "send Gift Item2Click");
		Assert.Equal(300, SaveController.GetPoints());
		Assert.Null(Obj("Canvas/Gift/AwardedPanel"));
		Run("send Gift VideoRewarded");
		Assert.Equal(500, SaveController.GetPoints());
		Run("send Gift HideAllDialogs");
		Assert.Null(Obj("Canvas/Gift/GiftDialog"));
	}

	[Fact]
	public void FollowAndHeartOffersGetTheirIcons()
	{
		// Data set before the dialog is shown still fills it, and the non-numeric coin field "x"
		// gives 0.
		Get<Gift>("Canvas/Gift").SetData("follow<->a<->b<->x<->c<->u<->heart<->d<->e<->5<->f<->unityads");
		Run("send Gift ShowGiftsDialog");
		Assert.Equal("icon_follow", Get<Image>("Canvas/Gift/GiftDialog/Item1/Icon").sprite.name);
		Assert.Equal("icon_heart", Get<Image>("Canvas/Gift/GiftDialog/Item2/Icon").sprite.name);
		Assert.Equal(0, Get<Gift>("Canvas/Gift").coins1);
	}
}
