using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Prepare (the main menu's Start Quest) and ItemChooser: equipping weapons and support items before a battle, the third
// weapon slot, the quest scrolls and their countdown, Battle and Back.
public class PrepareTests
{
	/// <summary>A saved game whose player has that many quest scrolls, started again into the main menu.</summary>
	/// <summary>From Prepare into the ninja shop for that long, and Back into Prepare once it takes clicks.</summary>
	static void AwayInShopNinja(TestGame game, int seconds)
	{
		game.Do("tap BtnChangeNinja", "wait " + seconds, "tap BtnBack");
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare"), 5f), game.Show());
	}

	/// <summary>From the main menu into Prepare, once its last buttons are wired.</summary>
	static void ToPrepare(TestGame game)
	{
		Assert.Equal("", game.Do("tap BtnStartQuest"));
		Assert.True(game.Host.WaitUntil(() => game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
	}

	/// <summary>Taps a Prepare slot and waits until ItemChooser has filled its grid.</summary>
	static void ToChooser(TestGame game, string slot)
	{
		Assert.Equal("", game.Do("tap " + slot));
		Assert.True(game.Host.WaitUntil(() => game.CanClick("ItemChooser") && game.Show().Contains("TxtItemName"), 5f), game.Show());
		game.Do("wait 0.5");
	}

	/// <summary>Taps a button of ItemChooser and waits until Prepare is back and takes clicks.</summary>
	static void BackToPrepare(TestGame game, string button)
	{
		Assert.Equal("", game.Do("tap " + button));
		Assert.True(game.Host.WaitUntil(() => game.Host.Find("ItemChooser(Clone)") == null && game.CanClick("Prepare") && game.Host.Find("BtnBattle").GetComponent<UIEventListener>() != null, 5f), game.Show());
		game.Do("wait 0.5");
	}

	/// <summary>The tap that reaches the grid cell of ItemChooser that shows this item.</summary>
	static string Cell(string cell, System.Func<GameObject, bool> shows)
	{
		int i = EngineLoop.AllObjects().FindAll(go => go.name == cell && go.activeInHierarchy).FindIndex(go => shows(go));
		Assert.True(i >= 0, "no cell " + cell);
		return cell + "#" + (i + 1);
	}

	static string WeaponCell(BaseWeapon.WeaponID id)
	{
		return Cell("ShopWeapon(Clone)", go => go.GetComponent<BaseShopWeapon>().Weapon != null && go.GetComponent<BaseShopWeapon>().Weapon.GetComponent<BaseWeapon>().weaponId == id);
	}

	static string ItemCell(BaseSupportItem.ItemIDs id)
	{
		return Cell("ShopItem(Clone)", go => go.GetComponent<BaseShopSupportItem>().SupportItem != null && go.GetComponent<BaseShopSupportItem>().SupportItem.GetComponent<BaseSupportItem>().ItemID == id);
	}

	static string Sprite(TestGame game, string path)
	{
		GameObject go = game.Host.Find("Prepare(Clone)/" + path);
		return go != null ? go.GetComponent<UISprite>().spriteName : null;
	}

	static void Buy(TestGame game, string cell = null)
	{
		if (cell != null) Assert.Equal("", game.Do("tap " + cell, "wait 1"));
		Assert.Equal("", game.Do("tap BtnBuy", "wait 1", "tap BtnConfirm", "wait 2"));
	}

	// The main menu's countdown runs on in Prepare; the time spent away from Prepare (here in the ninja shop) is credited
	// when it shows again, one scroll a 1200 s, up to 5.
	[Fact]
	public void PrepareShowsTheWeaponsAndItemsInUseTheNinjaAndTheQuestScrollsWhoseCountdownCreditsTheTimeAwayUpToFive()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(4);
			ShopTests.ToShop(game);
			game.Do("tap BtnShopItem", "wait 3");
			Buy(game);	// Rice1, 100 coins
			game.Do("tap BtnBack", "wait 3");
			ToPrepare(game);
			game.Do("wait 1");	// the countdown shows from its first tick

			Has(game.Show(), "[screen Prepare]\n  TxtWepLevel1: 1\n  TxtWepDamage1: 10\n  TxtItemStock: 1\n  TxtQuestNum: 4/5\n  TxtCounter: 19:");
			Assert.Equal("wep_shuriken", Sprite(game, "SprtWepAvatar1"));
			Assert.Null(Sprite(game, "SprtWepAvatar2"));
			Assert.Equal("lockpad", Sprite(game, "SprtWepAvatar3"));
			Assert.Equal("item_rice1", Sprite(game, "BtnItem1/SprtItem"));
			Assert.Null(Sprite(game, "BtnItem2/SprtItem"));
			Assert.Equal("icon_minarai", Sprite(game, "SprtCharacterIcon"));

			AwayInShopNinja(game, 2500);
			Has(game.Show(), "TxtQuestNum: 5/5\n  TxtCounter: 20:00");
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// Prepare's exits save the countdown as the main menu's do, so the time Prepare credited is not credited again behind Back.
	[Fact]
	public void TheTimeAwayThatPrepareCreditedIsNotCreditedAgainByTheMainMenu()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(0);
			ToPrepare(game);
			AwayInShopNinja(game, 2500);
			Has(game.Show(), "TxtQuestNum: 2/5");
			game.Do("wait 1", "tap BtnBack");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 5f), game.Show());
			Has(game.Show(), "TxtQuestNum: 2/5");
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// Leaving the app in Prepare saves its countdown too, so the next start does not credit again the time Prepare credited.
	[Fact]
	public void LeavingTheAppInPrepareSavesItsCountdown()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(0);
			ToPrepare(game);
			AwayInShopNinja(game, 2500);
			game.Do("wait 1", "pause");
			game.Restart();
			game.AtMainMenu();
			Has(game.Show(), "TxtQuestNum: 2/5");
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// Two weapons and two items owned, each put in use as bought: the chooser lists the owned weapons (or all the support
	// items) and Select puts the chosen one in the slot, swapping it with the slot it held.
	[Fact]
	public void ASlotOpensTheChooserWhoseSelectPutsTheChosenWeaponOrItemInThatSlotAndSavesItAndWhoseCancelChangesNothing()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			ShopTests.Earn(game, 2);	// 2500 coins
			ShopTests.ToShop(game);
			game.Do("tap BtnKunaiShop", "wait 2");
			Buy(game, "ShopWeapon(Clone)#1");	// Kunai, 1500 coins
			game.Do("tap BtnShopItem", "wait 3");
			Buy(game);	// Rice1
			Buy(game, "ShopItem(Clone)#2");	// Rice2
			game.Do("tap BtnBack", "wait 3");
			ToPrepare(game);
			Has(game.Show(), "TxtWepLevel1: 1\n  TxtWepDamage1: 10\n  TxtWepLevel2: 1\n  TxtWepDamage2: 15");

			ToChooser(game, "BtnWeapon1");
			string chooser = game.Show();
			Has(chooser, "[screen ItemChooser]\n  TxtLevel: 1\n  TxtLevel: 1\n  TxtItemName: [EDE8AF]Shuriken[-]");
			Has(chooser, "buttons: ShopWeapon(Clone) ShopWeapon(Clone) BtnCancel BtnSelect BtnUpgrade");
			Assert.True(game.Host.Find("SprtTitleWeapon") != null && game.Host.Find("SprtTitleItem") == null);
			game.Do("tap " + WeaponCell(BaseWeapon.WeaponID.Kunai), "wait 0.5");
			Has(game.Show(), "TxtItemName: [EDE8AF]Kunai[-]");
			BackToPrepare(game, "BtnSelect");
			Has(game.Show(), "TxtWepLevel1: 1\n  TxtWepDamage1: 15\n  TxtWepLevel2: 1\n  TxtWepDamage2: 10");
			Assert.Equal(new[] { "wep_kunai", "wep_shuriken" }, new[] { Sprite(game, "SprtWepAvatar1"), Sprite(game, "SprtWepAvatar2") });
			Assert.Equal(new[] { 2, 0 }, PlayerPrefsX.GetIntArray("PlayerWeaponInUse"));

			ToChooser(game, "BtnWeapon2");
			Has(game.Show(), "TxtItemName: [EDE8AF]Shuriken[-]");
			game.Do("tap " + WeaponCell(BaseWeapon.WeaponID.Kunai), "wait 0.5");
			BackToPrepare(game, "BtnCancel");
			Assert.Equal(new[] { "wep_kunai", "wep_shuriken" }, new[] { Sprite(game, "SprtWepAvatar1"), Sprite(game, "SprtWepAvatar2") });
			Assert.Equal(new[] { 2, 0 }, PlayerPrefsX.GetIntArray("PlayerWeaponInUse"));

			ToChooser(game, "BtnItem1");
			Assert.True(game.Host.Find("SprtTitleItem") != null && game.Host.Find("SprtTitleWeapon") == null);
			Has(game.Show(), "TxtItemName: [EDE8AF]Small Rice Ball[-]");
			Assert.Equal(10, EngineLoop.AllObjects().Count(go => go.name == "ShopItem(Clone)" && go.GetComponent<BaseShopSupportItem>().SupportItem != null));
			game.Do("tap " + ItemCell(BaseSupportItem.ItemIDs.Rice2), "wait 0.5");
			BackToPrepare(game, "BtnSelect");
			Assert.Equal(new[] { "item_rice2", "item_rice1" }, new[] { Sprite(game, "BtnItem1/SprtItem"), Sprite(game, "BtnItem2/SprtItem") });
			Assert.Equal(new[] { 2, 1 }, PlayerPrefsX.GetIntArray("PlayerItemsInUse"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// The client asks 5000 coins before it asks the server (method 17), whose answer is the player's new coin count.
	[Fact]
	public void TheLockedThirdSlotIsBoughtOnTheServerWhoseCoinsAreTakenAndTheSlotOpensAndIsSavedButNotWithTooLittleCoin()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			ToPrepare(game);
			game.Do("tap BtnWeapon3", "wait 1");
			Has(game.Show(), "[popup pGenericConfirm]\n  TxtMessage: Unlock this weapon slot for 5000 coins?");
			game.Do("tap BtnConfirm", "wait 0.5");
			Has(game.Show(), "TxtContent: Not enough coins.");
			Assert.Equal(2, Util.utilizer.playerData.NumWeaponSlots);
			game.Do("wait 2", "tap BtnBack", "wait 3");

			ShopTests.Earn(game, 5);	// 5500 coins
			ToPrepare(game);
			game.Do("tap BtnWeapon3", "wait 1", "tap BtnConfirm", "wait 2");
			string prepare = game.Show();
			Has(prepare, "TxtCoin: 500");
			Has(prepare, "[notice pSimpleNoticePad]\n  TxtContent: Weapon slot unlocked!");
			Assert.Null(Sprite(game, "SprtWepAvatar3"));
			Assert.Equal(new[] { 500, 3 }, new[] { PlayerPrefsX.GetIntArray("PlayerProperties")[1], PlayerPrefsX.GetIntArray("PlayerProperties")[9] });

			game.Do("tap BtnWeapon3", "wait 4");	// an open slot with no weapon goes to the shop
			Assert.True(game.CanClick("Shop"), game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void BattleWithoutAQuestScrollShowsTheNoticeAndWithOneBoughtWithPlusStartsTheBattle()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(0);
			ToPrepare(game);
			Has(game.Show(), "TxtQuestNum: 0/5");
			game.Do("tap BtnBattle", "wait 0.5");
			Has(game.Show(), "[notice pSimpleNoticePad]\n  TxtContent: " + LanguageManager.Instance.GetTextValue("notice.not_enough_quest"));
			Assert.Null(game.Host.Find("Battle(Clone)"));

			game.Do("wait 2", "tap BtnPlus", "wait 1");
			Assert.Equal(BaseItem.ItemTypes.QuestScroll, game.Host.Find("pConsumableShop(Clone)").GetComponent<ConsumableShop>().ShopType);
			game.Do("tap ConsumableItem(Clone)#1", "wait 1", "tap BtnConfirm", "wait 2");	// 2 scrolls, 1 diamond
			Has(game.Show(), "TxtQuestNum: 2/5");
			game.Do("tap BtnBattle");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("Battle"), 5f), game.Show());
			Assert.Null(game.Host.Find("Prepare(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void BackReturnsToTheMainMenu()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			ToPrepare(game);
			game.Do("tap BtnBack");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 5f), game.Show());
			Assert.Null(game.Host.Find("Prepare(Clone)"));
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
	// Scrolls bought above 5 are the player's: the time-away credit (Prepare's, and the main menu's behind Back) adds
	// nothing to them and takes none away.
	[Fact]
	public void TheTimeAwayCreditLeavesScrollsBoughtAboveFive()
	{
		using (TestGame game = new TestGame().AtMainMenu())
		{
			game.SavedQuests(4);
			ToPrepare(game);
			game.Do("tap BtnPlus", "wait 1", "tap ConsumableItem(Clone)#1", "wait 1", "tap BtnConfirm", "wait 2");	// 2 scrolls
			Has(game.Show(), "TxtQuestNum: 6/5");

			AwayInShopNinja(game, 1300);
			Has(game.Show(), "TxtQuestNum: 6/5");
			game.Do("wait 1", "tap BtnBack");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 5f), game.Show());
			Has(game.Show(), "TxtQuestNum: 6/5");
			Assert.Equal(6, Util.utilizer.playerData.MyQuests);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
