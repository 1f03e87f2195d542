using System;
using System.Linq;
using Drarivan.Models.Apis;
using Drarivan.Networking;
using UnityEngine;
using Xunit;

// Orders, buying and spending ruby, accessories and settings (E20-E23, K35, L36) on the booted island.
[Collection("Island")]
public class OrdersTests
{
	readonly int m_exceptions = Host.Exceptions;

	public OrdersTests(IslandFixture island)
	{
		Assert.True(island.Booted, "the boot did not reach the island" + IslandFixture.Log);
	}

	void NoExceptions() { Assert.True(Host.Exceptions == m_exceptions, IslandFixture.Log); }

	static T Dialog<T>(string name) where T : Component
	{
		var front = Singleton<DialogManager>.I.ForefrontPanel;
		Assert.True(front != null && front.name == name, name + " is not in front but " + front + IslandFixture.Log);
		return front.GetComponent<T>();
	}

	static Transform Button(Component dialog, string name)
	{
		return dialog.GetComponentsInChildren<ButtonManager>(true).First(b => b.name == name).transform;
	}

	// The dialog's close button, pressed while it is in front.
	static void Close(Component dialog)
	{
		Dialog<DialogBase>(dialog.name);
		Host.Press(Button(dialog, "CloseButton"));
		Host.RunFrames(20);
	}

	// Ruby held on the server, given through the debug command and read back by /user/my.
	static int AddRuby(int count)
	{
		int ruby = -1;
		new AddGold { itemCount = count }.Request((e, r) => ruby = r);
		Assert.True(Host.RunUntil(() => ruby >= 0, 300));
		bool done = false;
		WebRequest.sInstance.GetUserData(m => done = true);
		Assert.True(Host.RunUntil(() => done, 300));
		return ruby;
	}

	// ---- E23 spending ruby
	[Fact]
	public void CoinsBoughtWithRubyTakeTheRubyOnTheServer()
	{
		int ruby = AddRuby(30);
		long money = PlayerController.GetMoney();
		UIController.OpenDialog("DialogAddMoney");
		Host.RunFrames(20);
		var shop = Dialog<AddMoneyDialog>("DialogAddMoney");
		Assert.Equal("10", shop.m_RubyCountText[0].text);
		Host.Press(Button(shop, "Button_money01"));
		Host.RunFrames(20);
		Host.Press(Button(Dialog<UseRubyDialog>("DialogUseRuby"), "ButtonOK"));
		Assert.True(Host.RunUntil(() => PlayerController.GetRuby() == ruby - 10, 300), IslandFixture.Log);
		Assert.Equal(money + 10000, PlayerController.GetMoney());
		Assert.Equal(ruby - 10, AddRuby(0));
		Close(shop);
		NoExceptions();
	}

	[Fact]
	public void TooLittleRubyIsRefusedWithTheShortageCaution()
	{
		int ruby = AddRuby(0);
		Assert.True(ruby < 800);
		long money = PlayerController.GetMoney();
		UIController.OpenDialog("DialogAddMoney");
		Host.RunFrames(20);
		var shop = Dialog<AddMoneyDialog>("DialogAddMoney");
		Host.Press(Button(shop, "Button_money06"));
		Host.RunFrames(20);
		var use = Dialog<UseRubyDialog>("DialogUseRuby");
		Host.Press(Button(use, "ButtonOK"));
		Assert.True(Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel.name == "DialogCaution", 300), IslandFixture.Log);
		Assert.False(use.m_IsPushOkButton);
		Assert.Equal(ruby, AddRuby(0));
		Assert.Equal(money, PlayerController.GetMoney());
		Close(Dialog<CautionDialog>("DialogCaution"));
		Close(use);
		Close(shop);
		NoExceptions();
	}

	// Types into a dialog's text field: the device keyboard opens with the text and the field's button takes it.
	static void Type(Component dialog, string field, string text)
	{
		var button = Button(dialog, field);
		button.GetComponent<Keyboard>().InputText = text;
		Host.Press(button);
	}

	// ---- E22 buying ruby
	[Fact]
	public void TheRubyShopOpensBehindItsQuizAndAgeGatesAndTheStoreGrantsNothing()
	{
		int ruby = AddRuby(0);
		UIController.OpenDialog("DialogAddRuby");
		Host.RunFrames(20);
		var quiz = Dialog<ChargeProtectionDialog>("DialogChargeProtection");
		var question = quiz.m_QuestionText.text.Split(new[] { " x ", "=" }, StringSplitOptions.RemoveEmptyEntries);
		Type(quiz, "InputAnswer", (int.Parse(question[0]) * int.Parse(question[1])).ToString());
		Host.Press(Button(quiz, "OKButton"));
		Host.RunFrames(60);
		var shop = Dialog<AddRubyDialog>("DialogAddRuby");
		Assert.Equal("10", shop.GetComponentsInChildren<TextMeshHelper>(true).First(t => t.transform.parent.name == "Button_item01" && t.name == "Amount").text);
		// No birthday yet: the first pack asks for it.
		Host.Press(Button(shop, "Button_item01"));
		Host.RunFrames(60);
		var birth = Dialog<BirthDialog>("DialogBirth");
		Type(birth, "InputYear", "1990");
		Type(birth, "InputMonth", "4");
		Host.Press(Button(birth, "OKButton"));
		UserAgeMyModel age = null;
		WebRequest.sInstance.GetUserAge(m => age = m, null);
		Assert.True(Host.RunUntil(() => age != null, 300));
		Assert.Equal("adult", age.ageLimit.name);
		Host.Press(Button(shop, "Button_item01"));
		Host.RunFrames(60);
		Assert.False(shop.m_PanalProtect2.activeSelf);
		Assert.Equal(ruby, AddRuby(0));
		Assert.Equal(ruby, PlayerController.GetRuby());
		Close(shop);
		NoExceptions();
	}

	// ---- E20 island-1 orders
	[Fact]
	public void AnIsland1OrderFilledTakesItsItemsAndGivesCoinsAndExperience()
	{
		// Orders come from level 5 on, once the shop is open (the tutorial opens it at level 3, which the level set skips).
		if (PlayerController.GetLevel() < 5) PlayerController.SetLevel(5);
		ShopLevelController.Open();
		PlayerController.AddItemCount(ItemList.WHEAT, 5);
		PlayerController.AddItemCount(ItemList.CARROT, 5);
		Assert.True(Host.RunUntil(() => ShopLineManager.sInstance.m_VisitCats.Any(c => c.m_Character.CharaState == OrderIsland1Character.State.WAITSHOP), 3000), IslandFixture.Log);
		UIController.OpenDialog("DialogOrderLine");
		Host.RunFrames(20);
		var list = Dialog<OrderLineDialog>("DialogOrderLine");
		var card = list.m_Island1List.First(c => c.gameObject.activeSelf && c.transform.Find("ButtonOK").gameObject.activeSelf);
		int orderId = card.m_OrderId;
		var order = GameController.sInstance.m_OrderList.Param[orderId];
		long money = PlayerController.GetMoney(), wheat = PlayerController.GetItemCount(ItemList.WHEAT), carrot = PlayerController.GetItemCount(ItemList.CARROT);
		int level = PlayerController.GetLevel(), exp = PlayerController.GetExperience();
		Host.Press(Button(card, "ButtonOK"));
		Host.RunFrames(20);
		var shop = Dialog<ShopOrderDialog>("DialogShopOrder");
		foreach (var slot in shop.m_ShopItemCount.Where(s => s.transform.parent.gameObject.activeSelf))
			for (int i = 0; i < 3; i++) Host.Press(slot.transform);
		Assert.True(Host.RunUntil(() => PlayerController.GetMoney() > money, 300), "no coins for order " + orderId + " " + Singleton<DialogManager>.I.ForefrontPanel + IslandFixture.Log);
		Assert.Equal(money + order.Money, PlayerController.GetMoney());
		Assert.Equal(wheat - Asked(order, ItemList.WHEAT), PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal(carrot - Asked(order, ItemList.CARROT), PlayerController.GetItemCount(ItemList.CARROT));
		Assert.True(PlayerController.GetLevel() > level || PlayerController.GetExperience() == exp + order.ExperiencePoint, "exp " + exp + " " + PlayerController.GetExperience());
		Host.RunUntil(() => Singleton<DialogManager>.I.ForefrontPanel == null, 300);
		NoExceptions();
	}

	static int Asked(OrderList.InnerClass order, ItemList item)
	{
		return (order.Order_0 == item ? order.OrderCount_0 : 0) + (order.Order_1 == item ? order.OrderCount_1 : 0) + (order.Order_2 == item ? order.OrderCount_2 : 0);
	}
}
