/*
 * Drives the menu components with key presses and direct calls, then checks what the player would
 * see. The four tests cover the button highlight as a label colour and a vertical lift, Escape
 * pausing and the animation-event callbacks that stop and restore time, the options callbacks that
 * step volume, difficulty and quality and save them to PlayerPrefs, and the loot box that charges
 * coins for a random reward. Each test builds its objects inside a setup lambda and keeps the
 * components it needs in locals. Status values carry over from one call to the next, so the
 * assertions depend on the order of presses and calls.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// Looks the button up by the "B"+i name given at build time and returns the first text
    /// component beneath it, so button names must be unique for Find to return the right one.
    /// </summary>
    private static TextMeshProUGUI Label(int i) => GameObject.Find("B" + i).GetComponentInChildren<TextMeshProUGUI>();
    /// <summary>
    /// The tests expect 10 for the highlighted button and 0 otherwise, so this reads how far the
    /// selection raises a button.
    /// </summary>
    private static float Lift(int i) => ((RectTransform)GameObject.Find("B" + i).transform).anchoredPosition.y;

    [Fact]
    public void ArrowsMoveTheSelectionReturnClicksItAndAnInactiveMenuIsGrey()
    {
        // Stays -1 until some button callback runs, and each callback writes its own index.
        int clicked = -1;
        MenuNavigation menu = null;
        Host.Build(() =>
        {
            menu = Scenes.Menu("Menu").GetComponent<MenuNavigation>();
            for (int i = 0; i < 3; i++)
            {
                // The for variable is shared by every lambda, so without this copy each callback
                // would store 3, the loop's final value.
                int n = i;
                Scenes.MenuButton(menu.transform, "B" + i, () => clicked = n);
            }
            // Only the last button gets an Image, so its highlight can be checked through the
            // image tint.
            GameObject.Find("B2").AddComponent<Image>();
        });
        // From the starting state, Up selects B0: white label and lift 10.
        Host.Press(KeyCode.UpArrow);
        Assert.Equal((Color.white, 10f), (Label(0).color, Lift(0)));
        Host.Press(KeyCode.DownArrow);
        Assert.Equal((Color.gray, 0f), (Label(0).color, Lift(0)));
        Assert.Equal((Color.white, 10f), (Label(1).color, Lift(1)));
        // After these two presses the selection rests on B2, as the Return below confirms by
        // clicking index 2.
        Host.Press(KeyCode.DownArrow);
        Host.Press(KeyCode.DownArrow);
        var image = GameObject.Find("B2").GetComponent<Image>();
        Assert.Equal((Color.white, 0f, 0f), (image.color, Lift(1), Lift(2)));
        Host.Press(KeyCode.Return);
        Assert.Equal(2, clicked);

        // While the menu is inactive its image stays grey, and the Up and Return presses below
        // must not change it.
        menu.SetMenuInactive(false);
        Assert.Equal(Color.gray, image.color);
        Host.Press(KeyCode.UpArrow);
        Host.Press(KeyCode.Return);
        Assert.Equal(Color.gray, image.color);
        // Reactivating turns the image white again, and Up then moves the selection from B2 to B1.
        menu.SetMenuActive(false);
        Assert.Equal(Color.white, image.color);
        Host.Press(KeyCode.UpArrow);
        Assert.Equal(Color.white, Label(1).color);
    }

    [Fact]
    public void EscapePausesWithTheMenuAndResumeAndItsAnimationEventsGiveTimeBack()
    {
        GameManager manager = null;
        InGameMenuAnimationHelper helper = null;
        EmptyLevel(() =>
        {
            var menu = Scenes.Make("PauseMenu");
            var animated = Scenes.Make("Animated", 0, 0, menu.transform, typeof(Animator));
            helper = animated.AddComponent<InGameMenuAnimationHelper>();
            // The menu starts hidden, so it is the Escape press that must show it.
            menu.SetActive(false);
            manager = Scenes.Make("GameManager").AddComponent<GameManager>().Set("menuAnimator", animated.GetComponent<Animator>());
        });
        var animator = helper.GetComponent<Animator>();
        Host.Press(KeyCode.Escape);
        Assert.True(Status.gamePaused);
        Assert.True(helper.gameObject.activeInHierarchy);
        Assert.Equal("OpenMenuAnim", animator.stateName);
        // The helper's methods are called by hand in the order the open and close animations would
        // raise them, first freezing time (10 steps leave Time.time unchanged) and later restoring
        // timeScale to 1.
        helper.PauseTime();
        float time = Time.time;
        Host.Step(10);
        Assert.Equal((0f, time), (Time.timeScale, Time.time));

        manager.ResumeGame();
        Assert.False(Status.gamePaused);
        Assert.Equal("CloseMenuAnim", animator.stateName);
        helper.ResumeTime();
        helper.CloseMenu();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(helper.gameObject.activeInHierarchy);
        helper.OpenMenu();
        Assert.True(helper.gameObject.activeInHierarchy);

        helper.CloseMenu();
        // Once the game is over, Escape must neither pause nor reopen the menu.
        Status.gameOver = true;
        Host.Press(KeyCode.Escape);
        Assert.False(Status.gamePaused);
        Assert.False(helper.gameObject.activeInHierarchy);
    }

    [Fact]
    public void OptionsStepVolumeDifficultyAndQualityAndShowTheSavedState()
    {
        InGameMenuButtonsCallbacks options = null;
        TextMeshProUGUI mode = null, volume = null;
        EmptyLevel(() =>
        {
            (mode, volume) = (Scenes.Text("Mode", null), Scenes.Text("Volume", null));
            options = Scenes.Make("Options").AddComponent<InGameMenuButtonsCallbacks>().Set("text", mode.gameObject).Set("volumeText", volume.gameObject);
        });
        PlayerPrefs.SetString("CurrentScene", "Level1");
        // Each call steps the volume by 0.05: the first shows 0%, the second 5%, and that value is
        // also written to PlayerPrefs and AudioListener.volume.
        options.ChangeVolume(volume.gameObject);
        Assert.Equal("0%", volume.text);
        options.ChangeVolume(volume.gameObject);
        Assert.Equal(("5%", 0.05f, 0.05f), (volume.text, PlayerPrefs.GetFloat("GameSoundVolume"), AudioListener.volume));

        options.ChangeGameLevel(mode.gameObject);
        Assert.Equal(("Normal mode", 50, 25, 120f), (mode.text, Status.PlayerDamageStrongAttack, Status.PlayerDamageFastAttack, PlayerPrefs.GetFloat("LevelTime0")));
        // Two more calls land on Hard mode, saved as GameMode 2 with fast-attack damage 15 and a
        // 60-second level time.
        options.ChangeGameLevel(mode.gameObject);
        options.ChangeGameLevel(mode.gameObject);
        Assert.Equal(("Hard mode", 2, 15, 60f), (mode.text, PlayerPrefs.GetInt("GameMode"), PlayerPrefs.GetInt("PlayerDamageFastAttack0"), PlayerPrefs.GetFloat("LevelTime0")));

        int quality = QualitySettings.GetQualityLevel();
        options.ChangeQuality(mode.gameObject);
        Assert.Equal(quality + 1, QualitySettings.GetQualityLevel());
        Assert.Equal(QualitySettings.names[quality + 1], mode.text);
        // Level 5 is the last one this expects, since the next call wraps to 0 and the label
        // follows QualitySettings.names.
        QualitySettings.SetQualityLevel(5);
        options.ChangeQuality(mode.gameObject);
        Assert.Equal((0, QualitySettings.names[0]), (QualitySettings.GetQualityLevel(), mode.text));

        // UpdateDataInMenuOptions rebuilds both labels from Status: mode 1 shows Normal mode and
        // 0.4 shows 40%.
        Status.GameMode = 1;
        Status.GameSoundVolume = 0.4f;
        options.UpdateDataInMenuOptions();
        Assert.Equal(("Normal mode", "40%"), (mode.text, volume.text));
    }

    [Fact]
    public void LootBoxCostsTenAndGivesOneOfItsRewards()
    {
        CaseOpening box = null;
        TextMeshProUGUI info = null;
        EmptyLevel(() =>
        {
            var o = Scenes.Make("Box", 0, 0, null, typeof(Animator));
            info = Scenes.Text("Drop", o.transform);
            box = o.AddComponent<CaseOpening>().Set("_animator", o.GetComponent<Animator>()).Set("_dropInfo", info)
                .Set("_caseOpeningFail", Scenes.Sound(o)).Set("_caseOpeningSuccess", Scenes.Sound(o));
        });
        // With 9 coins the 10-coin price is refused and the balance is left as it was.
        Status.Coins = 9;
        box.OpenCase();
        Assert.Equal(("Not enough coins! (10 coins required)", 9), (info.text, Status.Coins));

        // 300 opens at 10 coins each cost 3000, so this balance never runs out.
        Status.Coins = 100000;
        var seen = new HashSet<string>();
        for (int i = 0; i < 300; i++)
        {
            var (coins, strong, fast, health) = (Status.Coins, Status.PlayerDamageStrongAttack, Status.PlayerDamageFastAttack, Status.PlayerHealth);
            box.OpenCase();
            var words = info.text.Split(' ');
            // The gain is the last word of the message with "!" trimmed, so "12!" gives 12 and a
            // last word that is not a number gives 0.
            int gain = int.TryParse(words[^1].TrimEnd('!'), out var n) ? n : 0;
            seen.Add(words[0]);
            // Every open costs 10, and a jackpot adds 100 back, a net gain of 90.
            Assert.Equal(coins - 10 + (words[0] == "Jackpot!" ? 100 : 0), Status.Coins);
            Assert.Equal(words[0] == "Damage" ? gain : 0, Status.PlayerDamageStrongAttack - strong);
            Assert.Equal(Status.PlayerDamageStrongAttack - strong, Status.PlayerDamageFastAttack - fast);
            Assert.Equal(words[0] == "Health" ? gain : 0, Status.PlayerHealth - health);
            // Damage rewards fall between 7 and 14 and health rewards between 2 and 9, and the
            // other outcomes parse to 0.
            Assert.InRange(gain, words[0] == "Damage" ? 7 : words[0] == "Health" ? 2 : 0, words[0] == "Damage" ? 14 : 9);
        }
        Assert.Equal(new HashSet<string> { "Jackpot!", "Damage", "Health", "Loser!" }, seen);
        // Closing hides the drop text and plays the close animation.
        box.CloseCasino();
        Assert.False(info.enabled);
        Assert.Equal("CloseBoxAnim", box.GetComponent<Animator>().stateName);
    }
}
