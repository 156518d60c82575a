/*
 * Exercises toolkit components in a simulated Unity loop: motion helpers (T10), UI helpers (T11 to
 * T17), and data helpers and panels (T18 and T19). Most tests open with Kit.Begin and pass its log
 * writer back to Kit.Clean at the end. Time moves only through PlayerLoop.Frame or PlayerLoop.Run,
 * so every timing assert follows from the seconds passed to those calls. Components are usually
 * built on an inactive GameObject, given their fields, injected through a Zenject DiContainer and
 * only then activated, so their startup code sees complete fields. Shared static state that a test
 * changes, such as the scene table, Console output or Application.version, is put back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Newtonsoft.Json;
using Template.Helpers;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;
using B = Template.Bullying;

namespace Template.Tests
{
    /// <summary>T10 motion helpers.</summary>
    public class ToolkitMotionTests
    {
        /// <summary>
        /// Creates a bare GameObject and returns its transform at the given position. With a
        /// parent, the position is relative to that parent. Without one, the local position is also
        /// the world position.
        /// </summary>
        static Transform Point(string name, Vector3 position, Transform parent = null)
        {
            Transform point = new GameObject(name).transform;
            // Parenting happens before localPosition is assigned, so the position given is
            // measured from the parent and not kept from world space.
            if (parent != null) point.SetParent(parent, false);
            point.localPosition = position;
            return point;
        }

        [Fact]
        public void T10_ParallaxController_LayersMoveByTheirFactor()
        {
            // The log writer returned here is handed back to Kit.Clean as the last step.
            StringWriter log = Kit.Begin();
            Transform origin = Point("camera", Vector3.zero), far = Point("far", Vector3.zero), near = Point("near", Vector3.zero);
            ParallaxController parallax = new GameObject("parallax").AddComponent<ParallaxController>();
            parallax.origin = origin;
            // A minStep of 0.1 is the threshold that the second move below, of only 0.05, stays
            // under.
            parallax.settings = new ParallaxController.Settings { minStep = 0.1f };
            parallax.layers = new List<ParallaxController.ParallaxLayer>
            {
                new ParallaxController.ParallaxLayer { transfrom = far, offset = new Vector3(0.25f, 0f, 0f) },
                new ParallaxController.ParallaxLayer { transfrom = near, offset = new Vector3(1f, 0.5f, 0f) }
            };
            // One frame runs before the origin moves, so the component's start step has already
            // happened when OriginMoved is first called.
            PlayerLoop.Frame();

            origin.position = new Vector3(4f, 2f, 0f);
            parallax.OriginMoved();
            // Each layer lands at the origin position scaled per axis by its offset: for the far
            // layer (4·0.25, 2·0, 0) = (1, 0, 0), and for the near layer (4·1, 2·0.5, 0) = (4, 1,
            // 0).
            Assert.Equal(new Vector3(1f, 0f, 0f), far.position);
            Assert.Equal(new Vector3(4f, 1f, 0f), near.position);
            // A move of 0.05 is below the 0.1 minStep, so the far layer is expected to stay at (1,
            // 0, 0).
            origin.position += new Vector3(0.05f, 0f, 0f);
            parallax.OriginMoved();
            Assert.Equal(new Vector3(1f, 0f, 0f), far.position);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_ScrollingBackgrounds_MoveARowPastTheEndBehindTheLastOne()
        {
            StringWriter log = Kit.Begin();
            // ScrollingBackground, moving right: rows one sprite (1 unit) wide.
            ScrollingBackground background = new GameObject("background").AddComponent<ScrollingBackground>();
            // The second row starts one unit to the left of the first, matching the one-unit
            // sprite width. The disappear point sits one unit to the right.
            Transform row0 = Point("row0", Vector3.zero, background.transform), row1 = Point("row1", Vector3.left, background.transform);
            Image tile = row0.gameObject.AddComponent<Image>();
            tile.sprite = new Sprite();
            background.rows = new List<Transform> { row0, row1 };
            background.images = new List<Image> { tile };
            background.spriteRenderers = new List<SpriteRenderer>();
            // Once the leading row crosses x = 1, the component has to move it behind the trailing
            // row.
            background.disappearPoint = Point("disappear", Vector3.right, background.transform);
            background.direction = Direction.right;
            background.scrollingSpeed = 1f;
            background.active = true;

            // SimpleScrolling, moving up.
            SimpleScrolling scrolling = new GameObject("clouds").AddComponent<SimpleScrolling>();
            // Both clouds share one sprite. cloud1 starts one unit below cloud0, and the edge is
            // one unit above, at y = 1.
            Image cloud0 = new GameObject("cloud0").AddComponent<Image>(), cloud1 = new GameObject("cloud1").AddComponent<Image>();
            cloud0.sprite = cloud1.sprite = new Sprite();
            cloud1.transform.position = Vector3.down;
            scrolling.images = new List<Image> { cloud0, cloud1 };
            scrolling.disappearPoint = Point("edge", Vector3.up);
            scrolling.direction = Direction.up;
            scrolling.scrollingSpeed = 1f;
            scrolling.active = true;

            // At scrollingSpeed 1, half a second moves each row and each cloud half a unit along
            // its direction.
            PlayerLoop.Run(0.5f);
            Assert.Equal(0.5f, row0.localPosition.x, 2);
            Assert.Equal(0.5f, cloud0.transform.position.y, 2);
            // The total time is now 1.1 s. Row0 and cloud0 have passed the point at 1 and been
            // moved behind their partners, which are at about 0.1. That leaves the pair exactly
            // one unit apart again, for example 0.1 − (−0.9) = 1.
            PlayerLoop.Run(0.6f);
            Assert.Equal(1f, row1.localPosition.x - row0.localPosition.x, 2);
            // Scrolling along one axis leaves the other axis exactly at zero.
            Assert.Equal(0f, row0.localPosition.y);
            Assert.Equal(1f, cloud1.transform.position.y - cloud0.transform.position.y, 2);
            Assert.Equal(0f, cloud0.transform.position.x);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_PongPosition_SwingsWithinItsRangeInItsStates()
        {
            StringWriter log = Kit.Begin();
            // Kit.Scene gives back a container and the StateManager. The state starts as inGame,
            // which is the only state listed as active for the pong settings below.
            DiContainer container = Kit.Scene(GameState.inGame, out StateManager state, out _);
            GameObject ball = new GameObject("ball");
            // The ball stays inactive until the container has injected it, so PongPosition first
            // runs with its dependencies in place.
            ball.SetActive(false);
            Transform target = Point("target", new Vector3(2f, 1f, 0f), ball.transform);
            PongPosition pong = ball.AddComponent<PongPosition>();
            pong.targetTransform = target;
            // With a horizontal orientation, only the x of the target should change.
            pong.settings = new PongPosition.Settings { range = 5f, incement = 0.02f, orientation = Orientation.horizontal };
            pong.settings.activeGameStates.Add(GameState.inGame);
            container.InjectGameObject(ball);
            ball.SetActive(true);

            // The starting min and max sit outside any expected value, so the first frame
            // overwrites both.
            float min = 10f, max = -10f;
            for (int i = 0; i < 120; i++)
            {
                PlayerLoop.Frame();
                min = Mathf.Min(min, target.localPosition.x);
                max = Mathf.Max(max, target.localPosition.x);
                Assert.Equal(1f, target.localPosition.y);
            }
            // The asserted bounds put the swing between the start x of 2 and the range of 5, with
            // a small tolerance for frame steps.
            Assert.InRange(min, 2f, 2.1f);
            Assert.InRange(max, 4.9f, 5f);

            // In the menu state, which is not in activeGameStates, the target must stay where it
            // was.
            state.SwitchState(GameState.menu);
            float x = target.localPosition.x;
            PlayerLoop.Run(0.5f);
            Assert.Equal(x, target.localPosition.x);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_Rotary_TurnsSteadilyOrInBursts()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = Kit.Scene(GameState.inGame, out StateManager state, out _);
            Rotary wheel = new GameObject("wheel").AddComponent<Rotary>();
            wheel.settings.activeGameStates.Add(GameState.inGame);
            // The wheel keeps its default settings object and turns continuously at 90 degrees per
            // second.
            wheel.settings.continuesRotation = true;
            wheel.settings.baseTurnSpeed = 90f;
            Rotary fan = new GameObject("fan").AddComponent<Rotary>();
            // The fan's settings are replaced as a whole, so continuesRotation is left unset and
            // the fan turns in bursts after fixed 0.5 s cooldowns.
            fan.settings = new Rotary.Settings { coolDownMin = 0.5f, coolDownMax = 0.5f, speedMin = 10f, speedMax = 10f };
            fan.settings.activeGameStates.Add(GameState.inGame);
            container.Inject(wheel);
            container.Inject(fan);

            // At 0.4 s the fan's 0.5 s cooldown has not yet run out, so it has not turned.
            PlayerLoop.Run(0.4f);
            Assert.Equal(0f, fan.transform.eulerAngles.z);
            PlayerLoop.Run(0.6f);
            // After 0.4 + 0.6 = 1 s at 90 degrees per second the wheel is near 90. The range
            // leaves room for frame-step rounding.
            Assert.InRange(wheel.transform.eulerAngles.z, 85f, 91f);
            // One burst of base speed 1 times speed 10, however long the game has run.
            Assert.Equal(10f, fan.transform.eulerAngles.z, 3);

            // Leaving inGame should stop the continuous rotation.
            state.SwitchState(GameState.menu);
            float z = wheel.transform.eulerAngles.z;
            PlayerLoop.Run(0.5f);
            Assert.Equal(z, wheel.transform.eulerAngles.z);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_MoveAndDestroySelf_ArrivesCallsBackAndIsDestroyed()
        {
            StringWriter log = Kit.Begin();
            MoveAndDestroySelf mover = new GameObject("coin").AddComponent<MoveAndDestroySelf>();
            int called = 0;
            // Moves to x = 3 over 1 s with a linear ease. The asserts below place the callback and
            // the destruction after the arrival, between 1.1 s and 1.7 s.
            mover.MoveTo(new Vector3(3f, 0f, 0f), Ease.Linear, 1f, () => called++, 0.5f);
            PlayerLoop.Run(0.5f);
            // Halfway through a linear 1 s move to 3, x is about 1.5.
            Assert.InRange(mover.transform.position.x, 1.3f, 1.7f);
            PlayerLoop.Run(0.6f);
            Assert.Equal(3f, mover.transform.position.x);
            // At 1.1 s the coin has arrived but the callback has not run yet.
            Assert.Equal(0, called);
            PlayerLoop.Run(0.6f);
            Assert.Equal(1, called);
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(mover == null);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_EnterExitTxtAnimation_SlidesInAndOut()
        {
            StringWriter log = Kit.Begin();
            EnterExitTxtAnimation banner = new GameObject("banner").AddComponent<EnterExitTxtAnimation>();
            banner.enterPoint = Point("in", Vector3.zero);
            banner.exitPoint = Point("out", new Vector3(10f, 0f, 0f));
            banner.infoTxt = Kit.Add<TextMeshProUGUI>("text", banner.transform);
            // The entry slide takes 1 s and the exit slide 0.5 s, both linear, which makes the
            // midpoint values below predictable.
            banner.settings = new EnterExitTxtAnimation.Settings { enterDuration = 1f, exitDuration = 0.5f, enterEase = Ease.Linear, exitEase = Ease.Linear };
            banner.UpdateTxt("Level 1");
            Assert.Equal("Level 1", banner.infoTxt.text);

            banner.PlayAnimation(true);
            // PlayAnimation(true) first places the banner at the exit point (x = 10) and then
            // slides it toward the enter point.
            Assert.Equal(10f, banner.transform.position.x);
            PlayerLoop.Run(0.5f);
            // Half of the 1 s linear entry from 10 to 0 gives about 5.
            Assert.InRange(banner.transform.position.x, 4f, 6f);
            PlayerLoop.Run(0.6f);
            Assert.Equal(0f, banner.transform.position.x);
            // The exit slide back to x = 10 takes 0.5 s, so 0.6 s is enough to reach it.
            banner.PlayAnimation(false);
            PlayerLoop.Run(0.6f);
            Assert.Equal(10f, banner.transform.position.x);
            Kit.Clean(log);
        }

        [Fact]
        public void T10_Teleport_MovesATaggedBodyOnItsTriggerMessage()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = Kit.Scene(GameState.inGame, out _, out _);
            GameObject exit = new GameObject("exit");
            exit.transform.position = new Vector3(20f, 0f, 0f);
            Collider2D exitTrigger = exit.AddComponent<Collider2D>();
            GameObject portal = new GameObject("portal");
            // The portal is activated only after injection, so Teleport starts with its
            // dependencies bound.
            portal.SetActive(false);
            Collider2D entryTrigger = portal.AddComponent<Collider2D>();
            entryTrigger.isTrigger = exitTrigger.isTrigger = true;
            Teleport teleport = portal.AddComponent<Teleport>();
            teleport.destination = exit.transform;
            teleport.detectionTag = "Player";
            teleport.orientation = Orientation.both;
            // Orientation.both applies the offset on both axes: (20, 0) + (2, −1) gives the
            // expected (22, −1).
            teleport.teleportOffset = new Vector2(2f, -1f);
            teleport.teleportDelay = 0.2f;
            container.InjectGameObject(portal);
            portal.SetActive(true);

            GameObject player = new GameObject("player") { tag = "Player" };
            player.transform.position = new Vector3(1f, 3f, 0f);
            Rigidbody2D body = player.AddComponent<Rigidbody2D>();
            body.velocity = new Vector2(5f, 0f);
            // SendMessage calls OnTriggerEnter2D by name, in place of a physics contact.
            portal.SendMessage("OnTriggerEnter2D", player.AddComponent<Collider2D>());
            // Right after a matching entry, both colliders stop being triggers until the teleport
            // completes.
            Assert.False(entryTrigger.isTrigger || exitTrigger.isTrigger);
            PlayerLoop.Run(0.1f);
            // At 0.1 s the 0.2 s teleportDelay has not passed, so the player is still at its
            // start.
            Assert.Equal(new Vector3(1f, 3f, 0f), player.transform.position);
            PlayerLoop.Run(0.2f);
            Assert.Equal(new Vector3(22f, -1f, 0f), player.transform.position);
            // The teleport also clears the body's velocity and restores both triggers.
            Assert.Equal(Vector2.zero, body.velocity);
            Assert.True(entryTrigger.isTrigger && exitTrigger.isTrigger);

            GameObject stone = new GameObject("stone");
            // An untagged object does not match detectionTag, so nothing moves it.
            portal.SendMessage("OnTriggerEnter2D", stone.AddComponent<Collider2D>());
            PlayerLoop.Run(0.3f);
            Assert.Equal(Vector3.zero, stone.transform.position);
            Kit.Clean(log);
        }
    }

    /// <summary>T11 to T17: layout, activation and text, input, outline helpers, CharacterGenerator, LogoScene, AvatarPanel.</summary>
    public class ToolkitUITests
    {
        [Fact]
        public void T11_LayoutHelpers_PlaceAndSizeTheirObjects()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = new DiContainer();
            GameObject spot = new GameObject("spot");
            spot.transform.position = new Vector3(5f, 6f, 0f);
            SetPosition setPosition = new GameObject("follower").AddComponent<SetPosition>();
            setPosition.targetTransform = spot.transform;
            // Registering the Start flow step makes SetPosition copy the spot's position when it
            // starts, which the first frame of PlayerLoop.Run covers.
            setPosition.flowSteps.Add(FlowStep.Start);

            GameObject character = new GameObject("character");
            GameObject points = new GameObject("points");
            points.SetActive(false);
            PositionPerId perId = points.AddComponent<PositionPerId>();
            for (int i = 0; i < 2; i++)
            {
                Transform point = new GameObject("point" + i).transform;
                point.SetParent(points.transform, false);
                // Point i answers to ids i and i + 10. selectedId 11 therefore maps to point1, and
                // id 0 maps to point0.
                perId.points.Add(new TransformListIdSet { ids = new List<int> { i, i + 10 }, transform = point });
            }
            perId.gameObjectToPosition = character;
            perId.isOn = true;
            perId.selectedId = 11;
            // Activating the object applies selectedId 11 at once and parents the character under
            // point1.
            points.SetActive(true);
            Assert.Same(perId.points[1].transform, character.transform.parent);
            perId.UpdatePosition(0);
            Assert.Same(perId.points[0].transform, character.transform.parent);

            FitToRectTransform fit = new GameObject("fit").AddComponent<FitToRectTransform>();
            fit.rectTransform = (RectTransform)fit.transform;
            fit.otherRectTransform = (RectTransform)new GameObject("other").transform;
            fit.otherRectTransform.sizeDelta = new Vector2(300f, 200f);
            // Injection copies the other rect's 300×200 size immediately. With updateOn set
            // afterwards, the later change to 50×60 is followed on the next frame.
            container.Inject(fit);
            Assert.Equal(new Vector2(300f, 200f), fit.rectTransform.sizeDelta);
            fit.updateOn = true;
            fit.otherRectTransform.sizeDelta = new Vector2(50f, 60f);

            RectMax rectMax = new GameObject("panel").AddComponent<RectMax>();
            rectMax.settings = new RectMax.Settings { maxWidth = 500f, maxHeight = 100f, safeStep = 10f };
            // Starts wider than maxWidth. The test expects a width of 505 after the run with these
            // settings.
            rectMax.rect.sizeDelta = new Vector2(800f, 100f);
            rectMax.active = true;

            RectTransformSize sized = new GameObject("sized").AddComponent<RectTransformSize>();
            sized.x = 300f;
            sized.y = 40f;
            sized.executeOrder = ExecuteOrder.start;
            // With executeOrder start, injection alone leaves the default 100×100 size. The 300×40
            // size appears only after a frame has run.
            container.Inject(sized);
            Assert.Equal(new Vector2(100f, 100f), ((RectTransform)sized.transform).sizeDelta);

            FollowImageFill follow = new GameObject("follow").AddComponent<FollowImageFill>();
            follow.originImage = new GameObject("timer").AddComponent<Image>();
            follow.originImage.fillAmount = 0.3f;
            follow.targetImage = new GameObject("bar").AddComponent<Image>();
            follow.active = true;

            // A single short run gives all these helpers their first frame.
            PlayerLoop.Run(0.05f);
            Assert.Equal(spot.transform.position, setPosition.transform.position);
            Assert.Equal(new Vector2(50f, 60f), fit.rectTransform.sizeDelta);
            Assert.Equal(505f, rectMax.rect.rect.width);
            Assert.Equal(new Vector2(300f, 40f), ((RectTransform)sized.transform).sizeDelta);
            Assert.Equal(0.3f, follow.targetImage.fillAmount);
            Kit.Clean(log);
        }

        [Fact]
        public void T12_ActivationHelpers_ActOverTime()
        {
            StringWriter log = Kit.Begin();
            GameObject hint = new GameObject("hint");
            hint.SetActive(false);
            DelayedGameObjectActivation delayed = new GameObject("delay").AddComponent<DelayedGameObjectActivation>();
            delayed.target = hint;
            // The hint is expected to be active once more than 0.5 s has passed, which the
            // 55-frame loop below covers.
            delayed.activationTime = 0.5f;

            WakeInactive wake = new GameObject("popup").AddComponent<WakeInactive>();
            wake.wakeInactive = true;
            // With wakeInactive set, injection is expected to leave the popup inactive.
            new DiContainer().InjectGameObject(wake.gameObject);
            Assert.False(wake.gameObject.activeSelf);

            ProgressTextUI loading = Kit.Add<ProgressTextUI>("loading");
            // The text grows by one "." every 0.1 s up to three, then starts again from a single
            // dot.
            loading.settings = new ProgressTextUI.Settings { repeatTxt = ".", cooldown = 0.1f, repeats = 3 };
            // Two full cycles and the start of a third.
            loading.active = true;
            List<string> shown = new List<string>();
            for (int i = 0; i < 55; i++)
            {
                PlayerLoop.Frame();
                // Only changes are recorded, so the list holds each distinct text in the order it
                // first appeared.
                if (shown.Count == 0 || shown[shown.Count - 1] != loading.progressTxt.text) shown.Add(loading.progressTxt.text);
            }
            Assert.Equal(new[] { "", ".", "..", "...", ".", "..", "...", "." }, shown);
            Assert.True(hint.activeSelf);

            ResultLine line = Kit.Add<ResultLine>("score");
            // Hiding first and then showing with a value is expected to start the label near zero
            // alpha and fade it in.
            line.Show(false);
            line.UpdateLabel("Score");
            line.Show(true, "42");
            Assert.Equal("42", line.valueTxt.text);
            // Right after Show(true) the label is still close to transparent. The 0.6 s run below
            // brings it to full alpha.
            Assert.True(line.labelTxt.canvasRenderer.GetAlpha() < 0.1f);
            PlayerLoop.Run(0.6f);
            Assert.Equal(1f, line.labelTxt.canvasRenderer.GetAlpha());
            Kit.Clean(log);
        }

        [Fact]
        public void T12_UICounter_ShowsTheFirstItemsActive()
        {
            StringWriter log = Kit.Begin();
            GameObject row = new GameObject("lives");
            // The row stays inactive until every heart has its UICounterItem and manager, so the
            // counter's items list holds all three hearts when it activates.
            row.SetActive(false);
            UICounter counter = row.AddComponent<UICounter>();
            counter.settings.disabledMaterial = new Material { name = "grey" };
            counter.settings.materialVariable = "_Disabled";
            for (int i = 0; i < 3; i++)
            {
                GameObject heart = new GameObject("heart" + i);
                heart.transform.SetParent(row.transform, false);
                UICounterItem item = heart.AddComponent<UICounterItem>();
                item.backImage = heart.AddComponent<Image>();
                item.manager = counter;
            }
            row.SetActive(true);

            counter.UpdateCounter(2);
            // A count of 2 activates the first two items in order and leaves the third off.
            Assert.Equal(new[] { true, true, false }, counter.items.ConvertAll(item => item.activated));
            // Active items are expected to have separate material instances. The inactive one uses
            // the shared disabled material, named "grey".
            Assert.NotSame(counter.items[0].backImage.material, counter.items[1].backImage.material);
            Assert.Equal("grey", counter.items[2].backImage.material.name);
            Kit.Clean(log);
        }

        [Fact]
        public void T12_TimerGUI_BarAndTextFollowTheTimer()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = Kit.Scene(GameState.inGame, out _, out _);
            container.BindInstance(new TimerSettings());
            Timer timer = Kit.Add<Timer>("timer");
            container.BindInstance(timer);
            Template.Helpers.TimerGUI gui = Kit.Add<Template.Helpers.TimerGUI>("timerGUI");
            gui.showValueTxt = gui.changeBarColor = true;
            gui.fullColor = Color.green;
            gui.emptyColor = Color.red;
            container.InjectGameObject(gui.gameObject);

            gui.Init(10);
            // The totalTime of 10000 goes with the 10 passed to Init, and the trace below treats
            // both as ten seconds.
            timer.totalTime = 10000;
            timer.StartTimer();
            PlayerLoop.Run(4.1f);
            // After 4.1 s, (10 − 4.1) / 10 = 0.59 of the bar remains, inside the asserted range.
            Assert.InRange(gui.timerBar.fillAmount, 0.58f, 0.6f);
            // The 5.9 s remaining is shown and returned as 6.
            Assert.Equal("6", gui.timerValue.text);
            Assert.Equal(6, gui.ReturnRemainingTime());
            // The bar's colour lies between green (r = 0) and red (r = 1). With 0.59 left, the red
            // part is about 1 − 0.59 = 0.41.
            Assert.InRange(gui.timerBar.color.r, 0.4f, 0.42f);
            Kit.Clean(log);
        }

        [Fact]
        public void T12_PlayerGUI_ShowsScoresAndSpawnsParticles()
        {
            StringWriter log = Kit.Begin();
            Template.Helpers.PlayerGUI.Settings settings = new Template.Helpers.PlayerGUI.Settings { useParticles = true };
            // Only coins get a particle set. It is enabled and uses a prefab registered under the
            // name sparkle.
            settings.particleSets.Add(new Template.Helpers.PlayerGUI.ParticleSet { rewardType = RewardType.coins, particlePrefab = SceneLoading.Prefab("sparkle"), enable = true });
            DiContainer container = new DiContainer();
            container.BindInstance(settings);
            GameObject panel = new GameObject("playerGUI");
            panel.SetActive(false);
            Template.Helpers.PlayerGUI gui = panel.AddComponent<Template.Helpers.PlayerGUI>();
            foreach (RewardType type in new[] { RewardType.score, RewardType.coins, RewardType.life })
            {
                // One score set per reward type, each with its own icon and text under the panel
                // and its description taken from the enum name.
                gui.scoreSets.Add(new Template.Helpers.PlayerGUI.ScoreSet { description = type.ToString(), rewardType = type, icon = Kit.Add<Image>(type + "Icon", panel.transform), textMesh = Kit.Add<TextMeshProUGUI>(type + "Txt", panel.transform) });
            }
            container.Inject(gui);
            // Init(3) sets the lives text to 3 and the score to 0. No particles exist yet.
            gui.Init(3);
            gui.Activate(true);
            Assert.Equal("0", gui.ReturnScoreSet(RewardType.score).textMesh.text);
            Assert.Equal("3", gui.ReturnScoreSet(RewardType.life).textMesh.text);
            Assert.Equal(0, gui.ReturnScoreSet(RewardType.coins).icon.transform.childCount);

            gui.UpdateScoresValues(10, 5, 0);
            // ReturnScoreSet also accepts the description string, here "score", as well as the
            // enum.
            Assert.Equal("10", gui.ReturnScoreSet("score").textMesh.text);
            Assert.Equal("5", gui.ReturnScoreSet(RewardType.coins).textMesh.text);
            // A coins update with particles enabled is expected to spawn one particle under the
            // coins icon.
            Assert.Equal(1, gui.ReturnScoreSet(RewardType.coins).icon.transform.childCount);
            gui.UpdateLivesTxt(2);
            Assert.Equal("2", gui.ReturnScoreSet(RewardType.life).textMesh.text);
            Kit.Clean(log);
        }

        [Fact]
        public void T13_InputHelpers_HoverKeysAndLinks()
        {
            StringWriter log = Kit.Begin();
            GameObject option = new GameObject("option");
            option.SetActive(false);
            ToggleHover hover = option.AddComponent<ToggleHover>();
            hover.toggle = Kit.Add<Toggle>("toggle", option.transform);
            hover.hoverImage = Kit.Add<Image>("hover", option.transform);
            option.SetActive(true);
            // The hover image starts clear, turns white on pointer enter and clears again on exit.
            // Null event data is enough for these handlers.
            Assert.Equal(Color.clear, hover.hoverImage.color);
            hover.OnPointerEnter(null);
            Assert.Equal(Color.white, hover.hoverImage.color);
            hover.OnPointerExit(null);
            Assert.Equal(Color.clear, hover.hoverImage.color);
            hover.ClickToggle();
            Assert.True(hover.toggle.isOn);

            GameObject keyObject = new GameObject("okKey");
            keyObject.SetActive(false);
            UIButtonActivationKey key = keyObject.AddComponent<UIButtonActivationKey>();
            key.button = Kit.Add<Button>("ok");
            int clicks = 0;
            key.button.onClick.AddListener(() => clicks++);
            key.keyCodes = new[] { KeyCode.Return };
            // Presses before 0.5 s have passed since activation are ignored, which the first press
            // below checks.
            key.activationTime = 0.5f;
            key.notInteractableAfterUse = true;
            keyObject.SetActive(true);
            Kit.Press(KeyCode.Return);
            Assert.Equal(0, clicks);
            PlayerLoop.Run(0.5f);
            Kit.Press(KeyCode.Return);
            Assert.Equal(1, clicks);
            // With notInteractableAfterUse, the first accepted press disables the button, so the
            // third press adds no click.
            Assert.False(key.button.interactable);
            Kit.Press(KeyCode.Return);
            Assert.Equal(1, clicks);

            StringWriter output = new StringWriter();
            TextWriter standardOutput = Console.Out;
            // Console output is captured here because, in this runtime, opening a URL writes an
            // OpenURL line to the console. The finally block restores it.
            Console.SetOut(output);
            try
            {
                UrlLink link = new GameObject("site").AddComponent<UrlLink>();
                link.url = "https://example.org/help";
                link.OpenLink();

                GameObject about = new GameObject("about");
                about.SetActive(false);
                TextMeshProUGUI text = about.AddComponent<TextMeshProUGUI>();
                text.text = "Visit <link=www.example.org>www.example.org</link> today";
                TextMeshLink textLink = about.AddComponent<TextMeshLink>();
                about.SetActive(true);
                PlayerLoop.Frame();
                // TextMeshLink is expected to wrap the text inside the link tag in blue, underline
                // and bold tags after one frame.
                Assert.Contains("<color=blue><u><b>www.example.org</b></u></color></link>", text.text);
                textLink.OnPointerClick(new PointerEventData(null));
            }
            finally
            {
                // Restoring standard output here keeps later tests from writing into this test's
                // capture.
                Console.SetOut(standardOutput);
            }
            Assert.Contains("OpenURL: https://example.org/help", output.ToString());
            Assert.Contains("OpenURL: http://www.example.org", output.ToString());
            Kit.Clean(log);
        }

        [Fact]
        public void T14_OutlineHelpers_PulseTheOutlineAlpha()
        {
            StringWriter log = Kit.Begin();
            GameObject button = new GameObject("button");
            button.SetActive(false);
            OutlineEffects effects = button.AddComponent<OutlineEffects>();
            Outline outline = Kit.Add<Outline>("frame", button.transform);
            effects.settings = new OutlineEffects.Settings { minAlpha = 0.2f, maxAlpha = 0.5f, fadeSpeed = 1f };
            effects.active = true;
            button.SetActive(true);
            // On activation, OutlineEffects picks up the Outline on its child.
            Assert.Same(outline, effects.outline);

            GameObject card = new GameObject("card");
            card.SetActive(false);
            Image image = card.AddComponent<Image>();
            SpriteOutline spriteOutline = card.AddComponent<SpriteOutline>();
            // Init switches the image to the given shader. The outline colour starts as yellow
            // with its alpha set by the settings and activation.
            spriteOutline.Init(new SpriteOutline.Settings { targetType = SpriteOutline.TargetType.Image, shader = "Sprites/Outline", outlineColorProperty = "_OutlineColor", outlineThicknessProperty = "_Thickness", fadeSpeed = 1f, minOutlineAlpha = 0.2f, maxOutlineAlpha = 0.6f }, Color.yellow);
            card.SetActive(true);
            Assert.Equal("Sprites/Outline", image.material.shader.name);
            spriteOutline.ActivateOutline(true, true);
            // Activating with the second argument true starts the alpha at maxOutlineAlpha, 0.6.
            Assert.Equal(0.6f, spriteOutline.GetColor().a);

            float low = 1f, high = 0f, spriteLow = 1f, spriteHigh = 0f;
            // Over 120 frames both alphas pulse. The loop records the lowest and highest values
            // seen.
            for (int i = 0; i < 120; i++)
            {
                PlayerLoop.Frame();
                low = Mathf.Min(low, outline.effectColor.a);
                high = Mathf.Max(high, outline.effectColor.a);
                spriteLow = Mathf.Min(spriteLow, spriteOutline.GetColor().a);
                spriteHigh = Mathf.Max(spriteHigh, spriteOutline.GetColor().a);
            }
            // These ranges are the bounds this test expects for the pulses.
            Assert.InRange(low, 0.2f, 0.23f);
            Assert.InRange(high, 0.67f, 0.7f);
            Assert.InRange(spriteLow, 0.2f, 0.25f);
            Assert.InRange(spriteHigh, 0.75f, 0.8f);

            spriteOutline.ActivateOutline(false);
            PlayerLoop.Frame();
            // Turning the outline off sets its alpha to 0 after one frame.
            Assert.Equal(0f, spriteOutline.GetColor().a);
            spriteOutline.FocusOutline(true);
            // Focusing restores the full outline colour at maxOutlineAlpha, 0.6.
            Assert.Equal(new Color(Color.yellow.r, Color.yellow.g, Color.yellow.b, 0.6f), spriteOutline.GetColor());
            Kit.Clean(log);
        }

        [Fact]
        public void T15_CharacterGenerator_DrawsLettersByTheirWeights()
        {
            StringWriter log = Kit.Begin();
            // Loads the letter weights from the given resource path, and the letters from that
            // file are expected to be exactly 'a' and 'b'.
            CharacterGenerator.InitPercentages("ToolkitTests/character_percentages", false);
            Assert.Equal(new List<char> { 'a', 'b' }, CharacterGenerator.ReturnCharacterList());
            int a = 0;
            for (int i = 0; i < 4000; i++)
            {
                if (CharacterGenerator.RandomCharacter() == 'a') a++;
            }
            // The range is centred on 0.75. For 4000 draws the standard deviation of the share is
            // sqrt(0.75 · 0.25 / 4000) ≈ 0.0068, so ±0.03 is more than four of them, which keeps
            // random failures rare.
            Assert.InRange(a / 4000f, 0.72f, 0.78f);
            Kit.Clean(log);
        }

        [Fact]
        public void T16_LogoScene_FadesZoomsRaisesItsEventsThenLoadsTheNextScene()
        {
            StringWriter log = Kit.Begin();
            List<string> events = new List<string>();
            SceneManager.scenes["ToolkitNext"] = () => events.Add("next");
            try
            {
                GameObject scene = new GameObject("logoScene");
                scene.SetActive(false);
                LogoScene logoScene = scene.AddComponent<LogoScene>();
                Image logo = logoScene.logo = Kit.Add<Image>("logo", scene.transform);
                logo.canvasRenderer.SetAlpha(0f);
                logoScene.mainSettings = new LogoScene.MainSettings { startDelay = 0.5f, endDelay = 0.2f, loadScene = "ToolkitNext" };
                // The fade-in waits fadeDelay after the start delay and also zooms down from 1.2
                // as it fades in.
                logoScene.fadeInSettings = new LogoScene.FadeSettings { useFade = true, fadeDuration = 1f, fadeDelay = 0.3f, useZoom = true, zoomMagnitude = 1.2f, zoomSpeed = 1f, zoomScaleThreshold = 0.01f };
                logoScene.fadeOutSettings = new LogoScene.FadeSettings { useFade = true, fadeDuration = 0.5f };
                logoScene.OnFadeInComplete = new UnityEvent();
                logoScene.OnFadeOutComplete = new UnityEvent();
                logoScene.OnFadeInComplete.AddListener(() => events.Add("in"));
                logoScene.OnFadeOutComplete.AddListener(() => events.Add("out"));
                scene.SetActive(true);

                // Cumulative times are 0.4, 0.9, 2.05, 2.4 and 2.7 s. At 0.4 s the 0.5 s
                // startDelay has not passed, so the logo is still hidden.
                PlayerLoop.Run(0.4f);
                Assert.False(logo.gameObject.activeSelf);
                PlayerLoop.Run(0.5f);
                Assert.True(logo.gameObject.activeSelf);
                // Partway through the fade-in, alpha is in the middle range and the scale is still
                // close to zoomMagnitude 1.2.
                Assert.InRange(logo.canvasRenderer.GetAlpha(), 0.25f, 0.55f);
                Assert.InRange(logo.transform.localScale.x, 1.1f, 1.2f);
                PlayerLoop.Run(1.15f);
                Assert.Equal(new[] { "in" }, events);
                Assert.InRange(logo.canvasRenderer.GetAlpha(), 0.2f, 0.8f);
                PlayerLoop.Run(0.35f);
                // After the 0.5 s fade-out, the out event has fired and alpha is 0. After the 0.2
                // s endDelay the next scene loads and the logo scene object is destroyed.
                Assert.Equal(new[] { "in", "out" }, events);
                Assert.Equal(0f, logo.canvasRenderer.GetAlpha());
                PlayerLoop.Run(0.3f);
                Assert.Equal(new[] { "in", "out", "next" }, events);
                Assert.True(scene == null);
            }
            finally
            {
                SceneManager.scenes.Remove("ToolkitNext");
            }
            Kit.Clean(log);
        }

        [Fact]
        public void T17_AvatarPanel_PagesThroughItsAvatars()
        {
            StringWriter log = Kit.Begin();
            GameObject prefab = SceneLoading.Prefab("avatarItem");
            AvatarItem prefabItem = SceneLoading.Add<AvatarItem>(prefab);
            // The prefab's toggle gets a persistent listener to its own OnValueChanged, so
            // toggling a spawned item reports back to it.
            UnityEventTools.AddPersistentListener(prefabItem.toggle.onValueChanged, prefabItem.OnValueChanged);
            AvatarPanel panel = Kit.Add<AvatarPanel>("avatarPanel");
            panel.clearChildren = panel.itemParent.gameObject.AddComponent<ClearChildren>();
            DiContainer container = new DiContainer();
            container.BindInstance(new AvatarPanel.Settings { itemsPerPage = 2, pageTextSeparator = "/" });
            container.Bind<AvatarPanel>().FromInstance(panel);
            container.BindFactory<AvatarItem, AvatarItem.Factory>().FromComponentInNewPrefab(prefab);
            container.Inject(panel);

            List<AvatarItem.Settings> avatars = new List<AvatarItem.Settings>();
            // Avatars are added in descending id order, 5 to 1, yet pages list them by ascending
            // id, as the asserts below show.
            for (int id = 5; id >= 1; id--) avatars.Add(new AvatarItem.Settings(id, new Sprite { name = "avatar" + id }));
            panel.CreateAvatars(avatars);
            panel.InitAvatarList(panel.avatarItems);
            // Five avatars at two per page give ceil(5 / 2) = 3 pages.
            Assert.Equal(3, panel.totalPages);

            // Formats the page text, a space, and the sprite names of the items currently under
            // itemParent.
            string Page()
            {
                List<string> names = new List<string>();
                foreach (AvatarItem item in panel.itemParent.GetComponentsInChildren<AvatarItem>()) names.Add(item.avatarImage.sprite.name);
                return panel.pageTxt.text + " " + string.Join(",", names);
            }
            panel.CreatePageItems(0);
            Assert.Equal("1/3 avatar1,avatar2", Page());
            panel.NextPageButtonClicked();
            Assert.Equal("2/3 avatar3,avatar4", Page());
            panel.NextPageButtonClicked();
            // A second Next on the last page leaves it on 3/3, which holds only the fifth avatar.
            panel.NextPageButtonClicked();
            Assert.Equal("3/3 avatar5", Page());
            panel.PrevPageButtonClicked();
            Assert.Equal("2/3 avatar3,avatar4", Page());

            panel.Show(true);
            // After Show, the panel's button stays disabled until an avatar is selected.
            Assert.False(panel.GetComponentInChildren<Button>().interactable);
            // The second item on page 2 is avatar4, so turning its toggle on selects id 4 and
            // enables the button.
            panel.itemParent.GetComponentsInChildren<AvatarItem>()[1].toggle.isOn = true;
            Assert.Equal(4, panel.selectedAvatar);
            Assert.True(panel.GetComponentInChildren<Button>().interactable);
            Kit.Clean(log);
        }
    }

    /// <summary>T18 data helpers and T19 the Bullying panels and items that no scene state uses.</summary>
    public class ToolkitDataTests
    {
        [Fact]
        public void T18_EnumExtensions_ParseAndMapDirections()
        {
            Assert.Equal(Direction.left, "left".ToEnum<Direction>());
            Assert.True("up".IsEnum<Direction>());
            // IsEnum is case-sensitive: "up" parses but "Up" does not.
            Assert.False("Up".IsEnum<Direction>());
            Assert.True("down".CheckEnum(Direction.up, Direction.down));
            Assert.Equal(Orientation.horizontal, Direction.right.ToOrientation());
            // The sign of the delta picks the direction: negative on horizontal gives left,
            // positive on vertical gives up, and zero gives none.
            Assert.Equal(Direction.left, Orientation.horizontal.DirectionFromDelta(-3f));
            Assert.Equal(Direction.up, Orientation.vertical.DirectionFromDelta(2f));
            Assert.Equal(Direction.none, Orientation.vertical.DirectionFromDelta(0f));
            Assert.Equal(Direction.down, Direction.up.Invert());
            Assert.Equal(Vector2.left, Direction.left.ToVector2());
        }

        [Fact]
        public void T18_Report_JsonCarriesDatesWithTheirOffset()
        {
            DateTime start = new DateTime(2021, 3, 4, 10, 20, 30, DateTimeKind.Local);
            // A Local-kind time, so the serialized string must carry a UTC offset.
            B.Report report = new B.Report(7) { startDateTime = start, finishDateTime = start.AddMinutes(5), correct = 4 };
            report.items.Add(new B.ReportItem(3) { result = "correct" });
            report.items[0].attempts.Add(new B.Attempt("tell a teacher", "correct"));
            string json = JsonConvert.SerializeObject(new B.RootReport(report));
            // The pattern requires a ±hh:mm offset after the seconds, the form Json.NET writes for
            // Local DateTime values.
            Assert.Matches("\"startDateTime\":\"2021-03-04T10:20:30[+-]\\d\\d:\\d\\d\"", json);

            B.Report back = JsonConvert.DeserializeObject<B.RootReport>(json).report;
            Assert.Equal(start, back.startDateTime);
            Assert.Equal(start.AddMinutes(5), back.finishDateTime);
            // Items are compared through ToString, since that string covers their result and
            // attempts.
            Assert.Equal(report.items[0].ToString(), back.items[0].ToString());
        }

        [Fact]
        public void T18_ProgressManager_ScoresCompleteLessonsAndUnlockTheNext()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = new DiContainer();
            container.BindInstance(new B.ProgressManager.Settings { lessonProgress = true, nodeProgress = true });
            // Kit.Absent handles the CommManager dependency so that ProgressManager can be
            // resolved without a real one.
            Kit.Absent<B.CommManager>(container);
            container.Bind<B.ProgressManager>().AsSingle();
            B.ProgressManager progress = container.Resolve<B.ProgressManager>();

            B.UnitProgress unit1 = new B.UnitProgress { unitId = 101, unitState = "available" };
            unit1.lessons.Add(new B.LessonProgress { lessonId = 1011, gameState = "available" });
            unit1.lessons.Add(new B.LessonProgress { lessonId = 1012, gameState = "locked" });
            B.UnitProgress unit2 = new B.UnitProgress { unitId = 102, unitState = "locked" };
            unit2.lessons.Add(new B.LessonProgress { lessonId = 1021, gameState = "locked" });
            B.ProgressData data = new B.ProgressData();
            data.units.AddRange(new[] { unit1, unit2 });
            progress.LoadProgressData(data);

            progress.UpdateProgressFromScore(101, 1011, 2, null);
            // A lower later score does not lower the lesson's stars, which stay at 2.
            progress.UpdateProgressFromScore(101, 1011, 1, null);
            Assert.Equal(2f, unit1.lessons[0].stars);
            Assert.Equal("completed", unit1.lessons[0].gameState);
            // Completing lesson 1011 unlocks 1012. The unit stays available until every lesson in
            // it is completed.
            Assert.Equal("available", unit1.lessons[1].gameState);
            Assert.Equal("available", unit1.unitState);
            progress.UpdateProgressFromScore(101, 1012, 3, null);
            Assert.Equal("completed", unit1.unitState);

            // Moves on from unit1: unit2 and its first lesson become available, and currentUnitId
            // becomes 102.
            Assert.True(data.MakeNextUnitAvailable(unit1, true, true));
            Assert.Equal("available", unit2.unitState);
            Assert.Equal("available", unit2.lessons[0].gameState);
            Assert.Equal(102, data.currentUnitId);
            // unit2 is the last unit, so there is no next one and the call returns false.
            Assert.False(data.MakeNextUnitAvailable(unit2, true, true));
            Kit.Clean(log);
        }

        /// <summary>
        /// Builds the container shared by the T19 tests. DataManager reads texts and locale files
        /// from the ToolkitTests/ folder, and Localization and GameInfo are singletons on top of
        /// it.
        /// </summary>
        static DiContainer GameData()
        {
            DiContainer container = new DiContainer();
            container.BindInstance(new DataManager.Settings { textsFolder = "ToolkitTests/", localeFolder = "ToolkitTests/" });
            container.Bind<DataManager>().AsSingle();
            container.Bind<Localization>().AsSingle();
            container.Bind<B.GameInfo>().AsSingle();
            return container;
        }

        [Fact]
        public void T19_AboutPanel_And_ButtonSelectionPanel_ShowTheirTexts()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = GameData();
            string version = Application.version;
            // The version is set for the assert and restored in the finally block, because
            // Application.version is shared by all tests.
            Application.version = "2.1";
            try
            {
                B.AboutPanel about = Kit.Add<B.AboutPanel>("about");
                about.gameObject.SetActive(false);
                container.InjectGameObject(about.gameObject);
                about.Show(true);
                Assert.True(about.gameObject.activeSelf);
                Assert.Equal("Kind Words", about.gameNameTxt.text);
                Assert.Equal("v2.1", about.gameVersionTxt.text);
                // The first line of the text is the game name. The about text keeps only the lines
                // after it.
                about.UpdateTxt("Kind Words\nA game about friendship.");
                Assert.Equal("A game about friendship.", about.aboutTxt.text);
            }
            finally
            {
                Application.version = version;
            }

            container.BindInstance(new B.GameManager.Settings());
            container.Bind<B.GameManager>().AsSingle();
            // GameManager and its dependencies are bound because the selection panel needs them.
            // Kit.Absent covers the SceneStateManager.
            Kit.Absent<B.SceneStateManager>(container);
            container.BindInstance(Kit.Add<AudioManager>("audio"));
            container.BindInstance(new SoundSettings());
            container.BindInstance(new StateManager());
            GameObject choices = new GameObject("choices");
            choices.SetActive(false);
            B.ButtonSelectionPanel panel = choices.AddComponent<B.ButtonSelectionPanel>();
            // With updateTextStep OnEnable, the texts given to InitButtonTexts appear only when
            // the panel is shown.
            panel.settings.updateTextStep = FlowStep.OnEnable;
            foreach (string description in new[] { "yes", "no" })
            {
                panel.selectionButtons.Add(new B.SelectionButtonText { description = description, textMesh = Kit.Add<TextMeshProUGUI>(description, choices.transform) });
            }
            container.InjectGameObject(choices);
            // Texts are matched to buttons by description, "yes" and "no".
            panel.InitButtonTexts(new List<B.TextDescription> { new B.TextDescription("yes", "Yes, tell a teacher"), new B.TextDescription("no", "No") });
            Assert.Equal("", panel.selectionButtons[0].textMesh.text);
            panel.Show(true);
            Assert.Equal("Yes, tell a teacher", panel.selectionButtons[0].textMesh.text);
            Assert.Equal("No", panel.selectionButtons[1].textMesh.text);
            Kit.Clean(log);
        }

        [Fact]
        public void T19_LeaderboardPanel_ListsTheTopUsersWithTheirContent()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = GameData();
            GameObject prefab = SceneLoading.Prefab("leaderItem");
            SceneLoading.Add<B.LeaderboardItem>(prefab);
            // maxItems 2 limits the board to the two best scores. Each username is shown with its
            // rank through "{0}. {1}", and scores use the locale key points.
            container.BindInstance(new B.LeaderboardPanel.Settings { itemPrefab = prefab, itemUsernameVar = "{0}. {1}", itemScoreVarLocale = "points", maxItems = 2 });
            Kit.Absent<B.TaskManager>(container);
            Kit.Absent<B.UserDataManager>(container);
            B.AvatarManager.Settings avatars = new B.AvatarManager.Settings();
            // Avatar id 4 maps to the sprite named fox. A user with no avatarId gets no image.
            avatars.avatarOptions.avatars.Add(new AvatarOptions.Avatar { id = 4, sprite = new Sprite { name = "fox" } });
            container.BindInstance(avatars);
            container.Bind<B.AvatarManager>().AsSingle();
            container.BindFactory<B.LeaderboardItem, B.LeaderboardItem.Factory>().FromComponentInNewPrefab(prefab);
            B.LeaderboardPanel board = Kit.Add<B.LeaderboardPanel>("leaderboard");
            board.clearChildren = board.itemParent.gameObject.AddComponent<ClearChildren>();
            container.Bind<B.LeaderboardPanel>().FromInstance(board);
            container.Inject(board);

            B.LeaderboardData data = new B.LeaderboardData();
            data.users.Add(new B.UserLeadData { username = "mia@school.org", finalScore = 40, avatarId = 4 });
            data.users.Add(new B.UserLeadData { username = "leo", finalScore = 90 });
            data.users.Add(new B.UserLeadData { username = "ann", finalScore = 10 });
            board.CreateItems(data);
            // Calling CreateItems twice still leaves two rows, because the earlier items are
            // cleared before new ones are created.
            board.CreateItems(data);
            B.LeaderboardItem[] rows = board.itemParent.GetComponentsInChildren<B.LeaderboardItem>();
            Assert.Equal(2, rows.Length);
            // Users are ranked by finalScore, highest first: 90 ranks first, 40 second, and 10 is
            // cut by maxItems.
            Assert.Equal("1. leo", rows[0].titleTxt.text);
            Assert.Equal("90 pts", rows[0].scoreTxt.text);
            Assert.False(rows[0].itemImage.gameObject.activeSelf);
            // A username containing an at sign is shown only up to that sign.
            Assert.Equal("2. mia", rows[1].titleTxt.text);
            Assert.Equal("fox", rows[1].itemImage.sprite.name);
            Kit.Clean(log);
        }

        [Fact]
        public void T19_ResultItems_ShowTheirContentAndHideEmptyParts()
        {
            StringWriter log = Kit.Begin();
            B.FinalResultItem final = Kit.Add<B.FinalResultItem>("unit1");
            // An empty bonus text hides the bonus label, and a sprite shows the result image.
            final.UpdateContent("Unit 1: 30 points", "", new Sprite { name = "gold" });
            Assert.Equal("Unit 1: 30 points", final.resultTxt.text);
            Assert.True(final.resultImage.gameObject.activeSelf);
            Assert.Equal("gold", final.resultImage.sprite.name);
            Assert.False(final.badgeBonusTxt.gameObject.activeSelf);
            // A null sprite hides the result image, and a non-empty bonus shows its label.
            final.UpdateContent("Unit 2: 0 points", "+10", null);
            Assert.False(final.resultImage.gameObject.activeSelf);
            Assert.True(final.badgeBonusTxt.gameObject.activeSelf);
            Assert.Equal("+10", final.badgeBonusTxt.text);

            GameObject results = new GameObject("results");
            results.SetActive(false);
            B.ResultPanel resultPanel = results.AddComponent<B.ResultPanel>();
            resultPanel.settings.spriteSets.Add(new SpriteSet { description = "correct", sprite = new Sprite { name = "tick" } });
            resultPanel.settings.spriteSets.Add(new SpriteSet { description = "wrong", sprite = new Sprite { name = "cross" } });
            B.ResultItem item = Kit.Add<B.ResultItem>("answer");
            // Init links the item to the panel, whose sprite sets give the "correct" and "wrong"
            // icons.
            item.Init(resultPanel);
            // The feedback is empty, so its text is hidden. No question sprite is passed, so the
            // question image is hidden as well.
            item.UpdateContent("Is teasing fun for everyone?", "No", "", true);
            Assert.Equal("No", item.answerTxt.text);
            Assert.True(item.questionTxt.gameObject.activeSelf);
            Assert.False(item.feedbackTxt.gameObject.activeSelf);
            Assert.False(item.questionImage.gameObject.activeSelf);
            Assert.Equal("tick", item.resultImage.sprite.name);
            // UpdateCorrect(false) swaps the icon to the "wrong" sprite, named cross.
            item.UpdateCorrect(false);
            Assert.Equal("cross", item.resultImage.sprite.name);

            // An answer hidden with a fade and shown again before the fade ends stays shown.
            B.AnswerItem answer = Kit.Add<B.AnswerItem>("answerItem");
            answer.Show(false, 1f);
            answer.Show(true);
            // Two seconds cover the one-second fade, so any pending hide would have run by the
            // assert.
            PlayerLoop.Run(2f);
            Assert.True(answer.gameObject.activeSelf);
            Kit.Clean(log);
        }
    }
}
