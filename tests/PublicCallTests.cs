/*
 * Tests that call public members of game components and helpers directly, stepping frames through
 * GameHost or Engine.Frame and checking values. They cover timers, the ticket slicer, array
 * helpers, cached resources, auto-rotation, sliding panels, the popup, dot menus, anchors,
 * stretchers, stats entries, overlay fades, debug text and the UI toggle key. Make builds a
 * component inactive, fills its fields, then activates it, so the component's setup code runs with
 * those fields already set. Text gives a bare UI Text whose RectTransform serves as a panel or
 * parent.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PublicCallTests
{
    // A T on a new UI object, set up before it wakes.
    private static T Make<T>(Action<T> setup) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
        // AddComponent on an inactive object defers Unity's Awake until the SetActive(true) below,
        // after setup has filled the fields.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }

    private static Text Text()
    {
        return new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
    }

    [Fact]
    public void TimersLeaveOutPausesAndTheClocksCapLongFramesAndFollowTimeScale()
    {
        GameHost host = World.Boot();
        RealTimer timer = new RealTimer(1f);
        GameTimer game = new GameTimer(9f);
        Engine.Frame(0.5f);
        // A 0.5 s frame adds only 0.04 s, so long frames are capped.
        Assert.Equal(0.04f, timer.Elapsed, 2);
        timer.Pause();
        Time.timeScale = 0f;
        // Thirty frames pass with the real timer paused and timeScale 0. Elapsed stays at 0.04 and
        // the timer is not expired.
        host.Run("frames 30");
        Assert.Equal((0.04f, false), ((float)Math.Round(timer.Elapsed, 2), timer.Expired));
        timer.Resume();
        // The game timer also stands at 0.04. The frames run at timeScale 0 added nothing to it.
        Assert.Equal((0.04f, 0.04f), ((float)Math.Round(timer.Elapsed, 2), (float)Math.Round(game.Elapsed, 2)));
        // The real timer keeps counting while timeScale is still 0. 28 frames leave it short of 1
        // s and two more reach it.
        host.Run("frames 28");
        Assert.False(timer.Expired);
        host.Run("frames 2");
        // At expiry TimeRemaining reads 0 and ElapsedFraction reads 1.
        Assert.Equal((true, 0f, 1f), (timer.Expired, timer.TimeRemaining, timer.ElapsedFraction));
    }

    [Fact]
    public void TheSlicerLetsATicketThroughOnlyWhenItsSlotIsReady()
    {
        TimeSlicer slicer = new TimeSlicer();
        int first = slicer.TakeTicket(), second = slicer.TakeTicket();
        slicer.JoinQueue(first);
        // The second ticket cannot pass while the first one is queued.
        Assert.False(slicer.CanGoThrough(second, 60f));
        slicer.JoinQueue(second);
        // Once the second ticket joins, the first is no longer in the queue.
        Assert.False(slicer.IsInQueue(first));
        Assert.True(slicer.CanGoThrough(second, -1f));
        // Going through takes the ticket out of the queue.
        Assert.False(slicer.IsInQueue(second));

        IEnumerator wait = slicer.WaitForTicket(slicer.TakeTicket());
        wait.MoveNext();
        Thread.Sleep(60);
        // The first MoveNext yields. After the 60 ms sleep the next MoveNext ends the wait.
        Assert.False(wait.MoveNext());
    }

    [Fact]
    public void ArrayHelpersRemoveSortAndFind()
    {
        int[] a = { 1, 2, 3, 4 };
        // Removes the element at index 1: {1, 3, 4}.
        ArrayExt.RemoveAt(ref a, 1);
        int[] before = a;
        ArrayExt.RemoveAt(ref a, 3);
        // Index 3 is past the end, so the same array instance is kept.
        Assert.Same(before, a);
        // The non-ref overload returns a new array {3, 4} and leaves a as {1, 3, 4}, as the sort
        // below shows.
        Assert.Equal(new[] { 3, 4 }, ArrayExt.RemoveAt(a, 0));
        // A negative index gives null.
        Assert.Null(ArrayExt.RemoveAt(a, -1));
        // The comparer y − x sorts in descending order.
        a.Sort((x, y) => y - x);
        Assert.Equal(new[] { 4, 3, 1 }, a);
        Assert.True(ArrayExt.Contains(a, 3) && !ArrayExt.Contains(a, 2));
    }

    [Fact]
    public void AResourceRefLoadsOnceUntilCleared()
    {
        World.Boot();
        Texture2D first = new Texture2D(1, 1), second = new Texture2D(2, 2);
        ResourceRefTexture2D icon = new ResourceRefTexture2D { Path = "Icons/Flag" };
        // Nothing is registered yet, so null comes back. The null is not kept, because the next
        // call loads.
        Assert.Null(icon.GetData());
        Resources.Register("Icons/Flag", first);
        Assert.Same(first, icon.GetData());
        Resources.Register("Icons/Flag", second);
        // The first texture stays cached even after the path is registered again.
        Assert.Same(first, icon.GetData());
        icon.Clear();
        // Clear drops the cached texture, so the next call loads the newly registered one.
        Assert.Same(second, icon.GetData());
    }

    [Fact]
    public void TheScreenAutoRotatesOnlyWhenTheDeviceSettingAllows()
    {
        foreach (int setting in new[] { 0, 1 })
        {
            AndroidJavaClass.AutoRotateSetting = setting;
            Screen.orientation = 0;
            World.Boot().Run("frames 1");
            // The orientation is AutoRotation for both settings. Only the four autorotate flags
            // follow the setting, true only for 1.
            Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
            Assert.All(new[] { Screen.autorotateToPortrait, Screen.autorotateToPortraitUpsideDown,
                Screen.autorotateToLandscapeLeft, Screen.autorotateToLandscapeRight }, on => Assert.Equal(setting == 1, on));
        }
    }

    [Fact]
    public void PanelsSlideOnOneAfterTheOtherAndOffInReverse()
    {
        GameHost host = World.Boot();
        SlidingPanels panels = Make<SlidingPanels>(p =>
        {
            p.VertPanel = Text().rectTransform;
            p.HorizPanel = Text().rectTransform;
            p.Canvas = new GameObject("Canvas");
        });
        string done = string.Empty;
        panels.OnFinishedSlideOn = () => done += "on ";
        panels.OnFinishedSlideOff = () => done += "off";
        panels.SetActive(true);
        panels.StartSliding(true);
        host.Run("frames 7");
        // After 7 frames the vertical panel has moved but the horizontal one still waits at −380,
        // so the panels slide one after the other.
        Assert.True(panels.Canvas.activeSelf && panels.HorizPanel.anchoredPosition.x == -380f && panels.VertPanel.anchoredPosition.y > 0f);
        host.Run("frames 20");
        // After 27 frames the horizontal panel is at −44 and the vertical one at −37.
        Assert.Equal((-44f, -37f), (panels.HorizPanel.anchoredPosition.x, panels.VertPanel.anchoredPosition.y));
        panels.StartSliding(false);
        host.Run("frames 27");
        // Sliding off ends with the horizontal panel at 270 and the vertical one at −1000. Both
        // callbacks have run, "on" first.
        Assert.Equal((270f, -1000f, "on off"), (panels.HorizPanel.anchoredPosition.x, panels.VertPanel.anchoredPosition.y, done));
        Assert.False(panels.gameObject.activeSelf || panels.Canvas.activeSelf);
    }

    [Fact]
    public void APopupFadesInWithLocalizedButtonsAndRunsOnlyItsLatestConfirm()
    {
        GameHost host = World.ToCourseSelector();
        PopupUI popup = GameUI.Instance.Popup;
        host.Run("screen 1000 720");
        // The popup's parent is scaled by 2 while the screen is 1000 wide.
        popup.transform.parent.localScale = Vector3.one * 2f;
        string ran = string.Empty;
        GameUI.Instance.ShowPopupUI("First?", "LOC_ButtonOK", "LOC_ButtonCancel", () => ran += "first");
        // The second popup replaces the first, and its "LOC_" keys are shown localized as Yes and
        // No.
        GameUI.Instance.ShowPopupUI("Sure?", "LOC_ButtonYes", "LOC_ButtonNo", () => ran += "yes", () => ran += "no");
        Assert.Equal(("Sure?", "Yes", "No"), (popup.Text.text, popup.ConfirmText.text, popup.CancelText.text));
        host.Run("frames 3");
        // Three frames into the fade the alpha is 0.5. The background is 500 wide: the 1000-pixel
        // screen divided by the parent scale of 2.
        Assert.Equal((0.5f, 500f), ((float)Math.Round(popup.CanvasGroup.alpha, 3), popup.Background.rectTransform.sizeDelta.x));
        popup.OnConfirm();
        popup.OnCancel();
        // Only the latest confirm ran. The cancel after it added nothing, and the popup is hidden.
        Assert.Equal(("yes", false), (ran, GameUI.Instance.PopupVisible()));
    }

    [Fact]
    public void DotsCallBackWithTheirOrderAndOnlyTheSelectedOneIsFull()
    {
        World.Boot();
        DotMenuUI menu = Make<DotMenuUI>(m => m.ButtonPrefab = Blank.Make<DotMenuButton>("Dot", null));
        int pressed = -1;
        for (int i = 0; i < 3; ++i)
        {
            // Each button calls back with its own index, in the order the buttons were added.
            menu.AddButton(index => pressed = index);
        }
        DotMenuButton[] dots = menu.GetComponentsInChildren<DotMenuButton>();
        dots[2].OnButtonPressed();
        menu.SetSelectedIndex(1);
        // Pressing the third dot reported index 2.
        Assert.Equal(2, pressed);
        // The selected dot is full at alpha 1; the others are 0.5.
        Assert.Equal(new[] { 0.5f, 1f, 0.5f }, dots.Select(d => d.Image.color.a));
        menu.SetSelectedIndex(3);
        // Index 3 matches no dot, so all of them dim.
        Assert.All(dots, d => Assert.Equal(0.5f, d.Image.color.a));
    }

    [Fact]
    public void AnAnchorKeepsToItsParentsHeightUnlessItRunsOnce()
    {
        GameHost host = World.Boot();
        Transform parent = Text().transform;
        AnchorUI anchor = Make<AnchorUI>(a => a.Parent = (RectTransform)parent);
        anchor.VerticalOffset = 5f;
        anchor.transform.position = new Vector3(3f, 0f, 0f);
        parent.position = new Vector3(9f, 10f, 0f);
        host.Run("frames 1");
        // X stays at the anchor's own 3. Y is the parent's 10 plus the offset of 5.
        Assert.True(anchor.transform.position == new Vector3(3f, 15f, 0f));
        anchor.RunOnlyOnce = true;
        parent.position = Vector3.zero;
        host.Run("frames 1");
        // With RunOnlyOnce set, the parent's move to zero is not followed and y stays at 15.
        Assert.Equal(15f, anchor.transform.position.y);
    }

    [Fact]
    public void StretchersFitTheGridCellsAndTheCanvasWidth()
    {
        GameHost host = World.Boot();
        GridLayoutGroup grid = Make<GridLayoutGroup>(g => ((RectTransform)g.transform).sizeDelta = new Vector2(300f, 50f));
        grid.gameObject.AddComponent<GridWidthStretcher>();
        // The canvas's own scale is left out; the panel's halves the room.
        host.Run("screen 1920 1080");
        RectTransform canvas = GameUI.Instance.Canvas.GetComponent<RectTransform>();
        canvas.localScale = Vector3.one * 4f;
        Transform panel = Text().transform;
        panel.SetParent(canvas, false);
        panel.localScale = Vector3.one * 0.5f;
        HorizStretcher stretcher = Make<HorizStretcher>(s => s.Rect = (RectTransform)s.transform);
        stretcher.transform.SetParent(panel, false);
        stretcher.MaxScreenRatio = 0.5f;
        host.Run("frames 1");
        // The cell width matches the grid's 300. The stretcher gets 1920 × 0.5 = 960 screen
        // pixels, which is 1920 in the panel's half-scale units.
        Assert.Equal((300f, 1920f), (grid.cellSize.x, stretcher.Rect.sizeDelta.x));
    }

    [Fact]
    public void AStatsEntryTranslatesItsNameAgainAndSizesItByOrientation()
    {
        GameHost host = World.Boot();
        StatsEntryUI entry = Make<StatsEntryUI>(e =>
        {
            e.StatName = Text();
            e.StatValue = Text();
        });
        entry.Init("LOC_COURSE_1_NAME", "12");
        // The name is looked up from the key; the value text is shown as given.
        Assert.Equal(("Green Valley", "12"), (entry.StatName.text, entry.StatValue.text));
        GameData.Language = "French";
        entry.UpdateLocalization();
        host.Run("frames 1");
        // After the language change the name is translated again. The width is 350 on the starting
        // screen.
        Assert.Equal(("Vallée Verte", 350f), (entry.StatName.text, entry.StatName.rectTransform.sizeDelta.x));
        host.Run("screen 720 1280", "frames 1");
        // A screen taller than wide gives the name a width of 200.
        Assert.Equal(200f, entry.StatName.rectTransform.sizeDelta.x);
    }

    [Fact]
    public void FadeUpAndDownCallsBackUnderTheRaisedOverlayThenLowersIt()
    {
        GameHost host = World.ToCourseSelector();
        CanvasGroup overlay = GameUI.Instance.FadeOverlay;
        bool raised = false;
        GameUI.Instance.FadeUpAndDown(() => raised = overlay.alpha == 1f, 0f, 1f);
        host.Run("frames 8");
        // Eight frames in, the overlay is active but still rising, and the scene reports that it
        // is fading out.
        Assert.True(GameScene.IsFadingOutScene && overlay.gameObject.activeSelf && overlay.alpha < 0.8f);
        host.Run("frames 30");
        // The callback ran while the overlay was fully raised.
        Assert.True(raised && overlay.alpha == 1f);
        host.Run("frames 30");
        // Thirty frames later the overlay is lowered and inactive, and the fading flag is cleared.
        Assert.False(GameScene.IsFadingOutScene || overlay.gameObject.activeSelf);
    }

    [Fact]
    public void ASecretFlashRisesToSixTenthsAndGoes()
    {
        GameHost host = World.ToCourseSelector();
        CanvasGroup overlay = GameUI.Instance.FadeOverlay;
        GameUI.Instance.DoSecretFlash();
        host.Run("frames 3");
        Assert.InRange(overlay.alpha, 0.1f, 0.5f);
        host.Run("frames 7");
        // The flash peaks at 0.6.
        Assert.Equal(0.6f, overlay.alpha, 3);
        host.Run("frames 15");
        // Twenty-five frames in, the overlay is back to zero and inactive.
        Assert.False(overlay.alpha != 0f || overlay.gameObject.activeSelf);
    }

    [Fact]
    public void DebugTextWaitsForAGameUIAndThenAddsUp()
    {
        // Reset leaves no GameUI, so the first line has to wait in QueuedDebugText.
        Engine.Reset();
        GameUI.AddDebugText("early");
        World.Boot();
        GameUI.AddDebugText("late");
        Assert.True(GameUI.Instance.DebugText.gameObject.activeSelf);
        // The queued line was shown once a GameUI existed, and the queue is empty. Each line ends
        // with a newline.
        Assert.Equal(("early\nlate\n", ""), (GameUI.Instance.DebugText.text, GameUI.QueuedDebugText));
    }

    [Fact]
    public void TwoQuickPressesToggleTheUIAndPressesRestForASecond()
    {
        GameHost host = World.Boot();
        // The stored preference turns on the H-key UI toggle.
        PlayerPrefs.SetInt("ToggleUIModeActivated", 1);
        GameObject holder = GameUI.Instance.UIHolder.gameObject;
        // Two presses in a row hide the UI holder.
        host.Run("frames 30", "key H", "key H");
        Assert.False(holder.activeSelf);
        host.Run("key H", "key H", "frames 30", "key H", "frames 15", "key H");
        // These presses leave the holder hidden.
        Assert.False(holder.activeSelf);
        host.Run("key H");
        // One more press, right after the last, makes a quick pair again and shows the holder.
        Assert.True(holder.activeSelf);
    }
}
