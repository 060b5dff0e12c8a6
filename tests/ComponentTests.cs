/*
 * Checks small scene components through a TestGame driven by text commands. It covers the UI root
 * height on a tall screen, the scale of the ambient effects, the main menu background's scroll
 * rate, the time slider and frame rate label, the info pad arrow's float, the title logo and the
 * quest button's shake. Every test ends by asserting that the engine loop caught no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The small components that the game scene and the prefabs hold, where they hold them.
public class ComponentTests
{
	[Fact]
	public void TheGameScenesRootFitsATallScreenItsWeatherEffectsAreScaledAndItsBackgroundScrollsAtTheMainMenusSpeed()
	{
		using (TestGame game = new TestGame(screen: "720x1280"))
		{
			game.ToMainMenu();
			// The int division 800 × 1280 / 720 = 1024000 / 720 = 1422.2 truncates to 1422.
			Assert.Equal(1422, game.Host.Find("UI Root").GetComponent<UIRoot>().manualHeight);	// 800 * 1280 / 720
			foreach (GameObject effect in new[] { Util.utilizer.AmbFireflies, Util.utilizer.AmbLeaves, Util.utilizer.AmbRain, Util.utilizer.AmbSakura, Util.utilizer.AmbSnow })
				Assert.Equal(new Vector3(600f, 600f, 600f), effect.transform.localScale);

			UITexture background = Util.utilizer.MovingBackground.GetComponent<UITexture>();
			// Waiting 1 s first lets the menu settle before the baseline offset is read, so only
			// the next 3 s are measured.
			game.Do("wait 1");
			float before = background.uvRect.x;
			game.Do("wait 3");
			// 3 s at 1/31.415928 per second gives about 0.0955, compared to three decimal places.
			Assert.Equal(3f / 31.415928f, background.uvRect.x - before, 3);	// moveBackground(1) at the main menu
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheTimeSliderSetsTheTimeScaleFromZeroToTwoAndTheCounterShowsTheFrameRate()
	{
		using (TestGame game = new TestGame())
		{
			game.ToTitle();
			Assert.Equal(1f, Time.timeScale);
			// The slider maps linearly: 1 gives a time scale of 2, 0.5 gives 1 and 0 gives 0.
			game.Do("slide TimeMachine 1", "wait 1");
			Assert.Equal(2f, Time.timeScale);
			Assert.Contains("[debug TimeMachine]\n  buttons: TimeMachine=1\n[debug FPS]\n  TxtFPS: 30.00 FPS", game.Show());
			game.Do("slide TimeMachine 0");
			Assert.Equal(0f, Time.timeScale);
			game.Do("slide TimeMachine 0.5");
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheInfoPadsArrowFloatsUpAndDownByItsRange()
	{
		using (TestGame game = new TestGame())
		{
			game.ToMainMenu();
			Assert.True(game.Host.WaitUntil(() => game.Show().Contains("[info pFloatingInfoPad]"), 5f));
			Transform arrow = game.Host.Find("SprtArrow").transform;
			game.Do("wait 1");
			// Sixty single steps must span a whole up-and-down cycle, or max − min would come out
			// under the range.
			float[] ys = Enumerable.Range(0, 60).Select(i => { game.Host.Step(); return arrow.localPosition.y; }).ToArray();
			// Precision 0 rounds both sides to whole numbers, so a spread from 19.5 to 20.5
			// passes.
			Assert.Equal(20f, ys.Max() - ys.Min(), 0);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}

	[Fact]
	public void TheTitlesLogoFadesInAndTheMainMenusQuestButtonShakes()
	{
		using (TestGame game = new TestGame())
		{
			game.ToTitle();
			Assert.Equal(1f, game.Host.Find("SprtLogo").GetComponent<UISprite>().alpha);
			game.Do("tap BtnStart");
			Assert.True(game.Host.WaitUntil(() => game.CanClick("MainMenu"), 10f));
			Transform quest = game.Host.Find("BtnStartQuest").transform;
			// Euler z lies in [0, 360), so a tilt to the left reads as 355 and is mapped to -5.
			float[] angles = Enumerable.Range(0, 60).Select(i => { game.Host.Step(); float z = quest.localEulerAngles.z; return z > 180f ? z - 360f : z; }).ToArray();
			Assert.InRange(angles.Max(), 5f, 5.7f);	// 5 degrees plus a eighth to an eleventh of it, each way
			Assert.InRange(angles.Min(), -5.7f, -5f);
			Assert.Empty(EngineLoop.Exceptions);
		}
	}
}
