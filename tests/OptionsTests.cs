/*
 * Drives the Options popup and the weapon modification table through the game's own taps, slides
 * and typing. It then checks the live game objects, the saved PlayerPrefs, a file in the game's
 * data folder, and what a restarted game shows. Each test builds its own TestGame in a using
 * block, reaches the main menu before its first tap, and ends by asserting that the engine loop
 * caught no exception.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using Xunit;

// The Options popup (main menu's BtnOptions) and the weapon modification table it opens.
public class OptionsTests
{
	[Fact]
	public void OptionsSetsSoundMusicWeatherAndLanguageScrollsTheCreditsDoneSavesAndSyncsAndARestartShowsThemAgain()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			game.Do("tap BtnOptions", "wait 1");
			string id = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
			// The popup shows the player ID without its first three characters, followed by the
			// running version.
			Assert.Contains("TxtID: ID: " + id.Substring(3) + "\n  TxtVersion: v" + Util.CurrentVersion, game.Show());
			Assert.Contains("SldSound=1 SldMusic=1 CbxWeatherOn=on", game.Show());

			// One BtnCoinPlus tap raises the new player's 500 coins and 5 diamonds to 1500 and 15.
			// The music slider sets both the stored size and the playing BGM volume.
			game.Do("slide SldSound 0.3", "slide SldMusic 0.6", "tap CbxWeatherOn", "tap BtnJp", "tap BtnCoinPlus", "wait 1");
			Assert.Equal(0.3f, Util.utilizer.soundSize);
			Assert.Equal(0.6f, Util.utilizer.musicSize);
			Assert.Equal(0.6f, Util.utilizer.BgmAudioSource.volume);
			Assert.False(Util.utilizer.Ambient.activeSelf);
			Assert.Equal("ja", LanguageManager.Instance.CurrentLanguage);
			Assert.Contains("TxtCoin: 1500\n  TxtDiamond: 15", game.Show());

			Transform billboard = game.Host.Find("Billboard").transform;
			float before = billboard.localPosition.y;
			game.Do("wait 3");
			// Three seconds at that rate give 70 units; the 60 to 80 range leaves room for frame
			// timing.
			Assert.InRange(billboard.localPosition.y - before, 60f, 80f);	// 1400 in 60 s

			game.Do("tap BtnDone", "wait 2");
			Assert.DoesNotContain("pOptions", game.Show());
			Assert.Equal(0.3f, PlayerPrefs.GetFloat("SoundSize"));
			Assert.Equal("ja", PlayerPrefs.GetString("Language"));
			Assert.Equal(0, Util.utilizer.playerData.AddedCoin);	// method 2 answered: the server holds the added coins
			Assert.Equal(1500, Util.utilizer.playerData.Coin);

			// After the restart, the exit question comes in the saved language and the sliders and
			// checkbox open as they were set, so Done's saved values are what the next run reads.
			game.Restart();
			game.ToMainMenu();
			game.Do("key Escape", "wait 1");
			Assert.Contains("TxtMessage: ゲームを終了しますか？", game.Show());
			game.Do("tap BtnCancel", "wait 1", "tap BtnOptions", "wait 1");
			Assert.Contains("SldSound=0.3 SldMusic=0.6 CbxWeatherOn=off", game.Show());
			Assert.Contains("TxtCoin: 1500", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheWeaponTableEditsTheWeaponDataSaveWritesItsFileAndLoadAppliesItAfterARestart()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			game.Do("tap BtnOptions", "wait 1", "tap BtnWeaponModification", "wait 2");
			string table = game.Show();
			Assert.DoesNotContain("pOptions", table);
			Assert.Contains("TxtName: Shuriken", table);
			Assert.Equal(Util.utilizer.weaponPackage.GetWeaponsOfSide(BaseItem.ItemTypes.AllyWeapon).Count, Regex.Matches(table, "WeaponItem\\(Clone\\)").Count);
			Assert.Contains("InpBaseDmg=10 InpGrowthFactor=0.1 InpStock=30 InpRecoveryRate=1", table);

			game.Do("tap BtnLoad", "wait 1");
			// Load before any Save finds no file yet.
			Assert.Contains("TxtContent: File not found", game.Show());

			// A value the game's own parsing refuses raises in its handler: logged as Unity does, and the table goes on.
			game.Do("type InpBaseDmg abc");
			Assert.IsType<System.FormatException>(Assert.Single(EngineLoop.Exceptions));
			EngineLoop.Exceptions.Clear();
			game.Do("type InpBaseDmg 25", "type InpGrowthFactor 0.25", "type InpStock 40", "type InpRecoveryRate 0.5", "tap BtnSave", "wait 2");
			string file = Directory.GetFiles(game.DataPath, "*.xml").Single();	// the table's file, named by the game
			Assert.Contains("Successfully saved data to '" + file + "'", game.Show());
			AssertShuriken(25, 0.25f, 40, 0.5f);
			Assert.Contains("<BaseDamage>25</BaseDamage>", File.ReadAllText(file));

			// Restarted without the server, the table opens on the default values again. The saved
			// file changes nothing until Load is tapped, which also closes the table.
			game.Restart(withServer: false);
			game.ToMainMenu();
			game.Do("tap BtnOptions", "wait 1", "tap BtnWeaponModification", "wait 2");
			AssertShuriken(10, 0.1f, 30, 1f);
			game.Do("tap BtnLoad", "wait 3");
			AssertShuriken(25, 0.25f, 40, 0.5f);
			Assert.DoesNotContain("pWeaponModificationTable", game.Show());
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	/// <summary>
	/// The values are compared as boxed objects, so each parameter's type must match its field's
	/// type exactly; an equal number of another type fails.
	/// </summary>
	static void AssertShuriken(int damage, float growth, int stock, float recovery)
	{
		BaseWeapon w = Util.utilizer.weaponPackage.GetWeapon(BaseWeapon.WeaponID.Shuriken, BaseItem.ItemTypes.AllyWeapon).GetComponent<BaseWeapon>();
		Assert.Equal(new object[] { damage, growth, stock, recovery }, new object[] { w.BaseDamage, w.DamageGrowFactor, w.BaseStock, w.RecoveryDuration });
	}
}
