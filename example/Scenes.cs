/*
 * Builds each scene in code when it loads. Register gives SceneManager one builder per name. Each
 * builder creates objects through Make, which gives every object a RectTransform plus the listed
 * components under the given parent, and then fills the scripts' fields. Private fields are set by
 * Serialized through reflection, so the strings must match the scripts' field names exactly. Both
 * scenes build their own CommonPopup and SoundManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The "main" and "title" scenes, built as the editor's scene files would hold them: the
    /// objects and the serialized fields that the scripts use. Prefabs are kept under an inactive
    /// object, so they never wake.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            // Each name maps to the method that builds that scene.
            SceneManager.Register("main", MainScene);
            SceneManager.Register("title", TitleScene);
        }

        static void MainScene()
        {
            // The root canvas has no parent; its Animator becomes gameCanvasAnimator on the next
            // lines.
            var canvas = Make("Canvas", null, typeof(CanvasScaler), typeof(Animator));
            var prefabs = new GameObject("Prefabs");
            // Only the parent is switched off, so its children keep activeSelf true, and a copy
            // made from one of them starts active.
            prefabs.SetActive(false);
            // GameManager sits under the canvas, and Player finds it by type.
            var game = Add<GameManager>("GameManager", canvas.transform);
            game.gameCanvasAnimator = canvas.GetComponent<Animator>();

            // SetA is 3 rows by 3 columns, giving 9 blocks; SetB is 5 rows by 2 columns, giving 10
            // blocks.
            game.set = new List<BlockSet> { BlockSet("SetA", 3, 3, prefabs.transform), BlockSet("SetB", 5, 2, prefabs.transform) };
            game.BlockSpace = Make("BlockSpace", canvas.transform);
            // At this scale the 80-unit block spacing spans 8 units in the canvas's space.
            game.BlockSpace.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            // Lines sits under BlockSpace, so it shares the 0.1 scale, and Player searches it for
            // LineItem components.
            game.LinePosition = Make("Lines", game.BlockSpace.transform).transform;
            game.lineItemPrefab = LineItem(prefabs.transform);
            game.DestroyPaticlePrefab = Particle("DestroyParticle", prefabs.transform);
            game.CollisionPaticlePrefab = Particle("CollisionParticle", prefabs.transform);
            game.DestroyPaticlePosition = Make("Particles", canvas.transform).transform;
            game.ScoreItemPrefab = Add<ScoreItem>("ScoreItem", prefabs.transform);
            // The Text goes on the prefab's own object, so every copy carries its own text.
            game.ScoreItemPrefab.text = game.ScoreItemPrefab.gameObject.AddComponent<Text>();
            // Each score item copy is given a DelayDestroyer delay of 0.8.
            game.ScoreItemPrefab.gameObject.AddComponent<DelayDestroyer>().delay = 0.8f;
            game.ScoreItemPosition = Make("ScoreItems", canvas.transform).transform;

            // Score, star count and best score all start showing "0"; Player's Status line reads
            // these three texts.
            game.ScoreText = Label("Score", canvas.transform, "0");
            game.StarCnt = Label("StarCnt", canvas.transform, "0");
            game.BestScore = Label("BestScore", canvas.transform, "0");
            Localized("BestLabel", canvas.transform, "Best");
            game.exitBtn = Add<Button>("Exit", canvas.transform);
            game.shareBtn = Add<Button>("Share", canvas.transform);
            game.boost50Btn = Add<Button>("Boost50", canvas.transform);
            game.boostHalfBestBtn = Add<Button>("BoostHalfBest", canvas.transform);
            game.noAdsBtn = Add<Button>("NoAds", canvas.transform);
            // This is the only button given a listener here; it calls GameManager.OnBackProgress
            // directly.
            Add<Button>("Quit", canvas.transform).onClick.AddListener(game.OnBackProgress);

            game.adImage = Add<Image>("AdImage", canvas.transform);
            // The ad strip is sized 720 by 120.
            game.adImage.rectTransform.sizeDelta = new Vector2(720, 120);
            game.gradientImage = Add<Image>("Background", canvas.transform);
            game.gradientImage.material = new Material { name = "Gradient" };
            game.starPosition = Make("StarPosition", canvas.transform).GetComponent<RectTransform>();
            // The star area is sized 720 by 1280.
            game.starPosition.sizeDelta = new Vector2(720, 1280);
            game.starPaticle = Add<ParticleSystem>("StarParticle", canvas.transform);
            game.fallingStarPaticle = Add<ParticleSystem>("FallingStars", canvas.transform);
            // Three plain star prefabs are made, named Star0 to Star2.
            game.normalStarPrefabList = Enumerable.Range(0, 3).Select(i => Add<Image>("Star" + i, prefabs.transform)).ToList();
            var shining = Add<ShiningStarItem>("ShiningStar", prefabs.transform);
            shining.main = Add<Image>("Main", shining.transform);
            shining.overay = Add<Image>("Overay", shining.transform);
            game.shiningStarPrefabList = new List<ShiningStarItem> { shining };

            game.ComboText = Label("ComboText", canvas.transform, "");
            var comboAnimator = game.ComboText.gameObject.AddComponent<Animator>();
            // The Play clip is set up to call ChangeText at 0.2.
            comboAnimator.SetClipEvent("Play", "ChangeText", 0.2f);
            game.ComboText.gameObject.AddComponent<ComboTextSetter>().myText = game.ComboText;

            // Three background gradients, each made of a top and a bottom colour parsed by
            // GameManager.Parse.
            game.bgColor = new List<GameManager.BGGradiant>
            {
                Gradient("0B3D2E", "021A12"), Gradient("3D0B36", "1A0217"), Gradient("0B223D", "02091A"),
            };
            // Both the current and the next gradient start as default BGGradiant values.
            game.currentBGColor = new GameManager.BGGradiant();
            game.nextBGColor = new GameManager.BGGradiant();

            // The camera rig follows the ball and carries the checkers.
            game.follow = Add<FollowHexa>("CameraRig", null);
            // Each checker is a child of CameraRig, so it moves with the rig.
            game.endCollider = Trigger<EndChecker>("EndCollider", game.follow.transform);
            game.liveTrigger = Trigger<LiveTrigger>("LiveTrigger", game.follow.transform);
            game.destroyChecker = Trigger<DestroyChecker>("DestroyChecker", game.follow.transform);
            // Empty gets a plain BoxCollider2D, left as a solid collider rather than a trigger.
            game.empty = Make("Empty", game.follow.transform, typeof(BoxCollider2D));
            game.boostCollider = Trigger<BoostChecker>("BoostCollider", game.follow.transform);
            // The boost checker starts inactive.
            game.boostCollider.SetActive(false);
            // Not stored in any field; GameOverChecker reaches the GameManager through its
            // singleton Instance.
            Trigger<GameOverChecker>("GameOverTrigger", game.follow.transform);

            game.BallPrefabSetter = Add<BallPrefabSetter>("BallPrefabSetter", canvas.transform);
            // GetBallPrefab indexes this list, so the valid six ids here are 0 and 1.
            game.BallPrefabSetter.ballPrefabs = new List<GameObject> { Ball("Ball0", prefabs.transform), Ball("Ball1", prefabs.transform) };

            var share = Add<ShareScreenShot>("ScreenShot", canvas.transform);
            share.capture = share.gameObject.AddComponent<CaptureScreenShot>();
            // The capture starts disabled; ShareScreenShot.ButtonShare toggles it off and on to
            // save a screenshot.
            share.capture.enabled = false;
            // The result popup holds the share component, so its share buttons can reach it.
            game.gameResult = GameResult(canvas.transform, share);
            game.ShopPopup = Add<ShopPopup>("ShopPopup", canvas.transform);
            // The remove-ad button is a plain object with a Button, which ShopPopup.HideRemoveAD
            // deactivates.
            game.ShopPopup.removeADBtn = Make("RemoveAD", game.ShopPopup.transform, typeof(Button));
            game.CommonPopup = CommonPopup(canvas.transform);
            SoundManager();
        }

        static void TitleScene()
        {
            // Unlike the main scene, this canvas has no Animator.
            var canvas = Make("Canvas", null, typeof(CanvasScaler));
            var lobby = Add<LobbyScene>("Lobby", canvas.transform);
            // The StarLabel updater is given the StarCnt label to write into.
            Add<StartextUpdater>("StarLabel", canvas.transform).text = Label("StarCnt", canvas.transform, "0");

            var daily = Add<DailyBonusPopupDialog>("DailyBonus", canvas.transform);
            // Stays hidden until LobbyScene.Start opens it on a new bonus day.
            daily.gameObject.SetActive(false);
            Localized("DailyBonusTitle", daily.transform, "Daily Bonus");
            daily.close = Add<Button>("Close", daily.transform);
            Localized("CloseLabel", daily.close.transform, "Close");
            // Days 1 to 7, each rewarding day × 10 jewels: day 1 gives 10 and day 7 gives 70.
            for (int day = 1; day <= 7; day++)
            {
                var item = Add<DailyItem>("Day" + day, daily.transform);
                item.day = day;
                item.rewardJewelCnt = day * 10;
                item.checkImage = Add<Image>("Check" + day, item.transform);
                item.descText = Label("Reward" + day, item.transform, "");
                item.NameText = Label("DayName" + day, item.transform, "");
            }
            lobby.dailyBonusPopup = daily;

            // The button and its GoSixShopButton script share one object.
            var sixShop = Make("SixShop", canvas.transform, typeof(Button), typeof(GoSixShopButton));
            Localized("SixShopLabel", sixShop.transform, "Six Shop");
            // Starts inactive; TotalManager.GetSixPopup finds it with FindObjectOfType(true).
            Add<SixPopup>("SixPopup", canvas.transform).gameObject.SetActive(false);
            // With no GameManager registered, TotalManager.GetCommonPopup finds this inactive
            // popup by type.
            CommonPopup(canvas.transform);
            SoundManager();
        }

        /// <summary>
        /// Lays out depth rows by columns blocks, each block with its collider on a child object.
        /// Odd rows shift right by half a spacing: row 1, column 2 lands at x = 2·80 + 40 = 200, y
        /// = −1·80 − 40 = −120.
        /// </summary>
        static BlockSet BlockSet(string name, int depth, int columns, Transform parent)
        {
            var set = Add<BlockSet>(name, parent);
            set.BlockDepth = depth;
            for (int row = 0; row < depth; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    var block = Make("Block", set.transform, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BlockItem));
                    block.layer = 8;
                    block.transform.localPosition = new Vector3(column * 80 + (row % 2) * 40, -row * 80 - 40);
                    Make("Collider", block.transform, typeof(BoxCollider2D)).layer = 8;
                }
            }
            return set;
        }

        /// <summary>
        /// The line's trigger collider is on the line object itself, which is what Player's "enter
        /// line N" returns.
        /// </summary>
        static LineItem LineItem(Transform parent)
        {
            var line = Add<LineItem>("Line", parent);
            line.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            line.spriteRenderer = line.gameObject.AddComponent<SpriteRenderer>();
            line.animator = line.gameObject.AddComponent<Animator>();
            // The HideLineItem clip is set up to call OnEndHide at 0.5.
            line.animator.SetClipEvent("HideLineItem", "OnEndHide", 0.5f);
            line.text = Add<TextMesh>("LineText", line.transform);
            line.starImage = Add<SpriteRenderer>("StarImage", line.transform);
            line.starEffectImage = Add<SpriteRenderer>("StarEffect", line.transform);
            return line;
        }

        static GameObject Particle(string name, Transform parent)
        {
            var particle = Make(name, parent, typeof(ParticleSystem));
            // Each particle copy is given a DelayDestroyer delay of 1.
            particle.AddComponent<DelayDestroyer>().delay = 1f;
            return particle;
        }

        static GameObject Ball(string name, Transform parent)
        {
            var ball = Make(name, parent, typeof(Rigidbody2D), typeof(PolygonCollider2D));
            // GameOverChecker tests other colliders against this same layer value.
            ball.layer = GameManager.BallLayer;
            return ball;
        }

        /// <summary>
        /// Creates an object with the checker script T and a BoxCollider2D switched to trigger
        /// mode.
        /// </summary>
        static GameObject Trigger<T>(string name, Transform parent) where T : Component
        {
            var trigger = Make(name, parent, typeof(T), typeof(BoxCollider2D));
            trigger.GetComponent<BoxCollider2D>().isTrigger = true;
            return trigger;
        }

        static GameManager.BGGradiant Gradient(string top, string bottom)
        {
            return new GameManager.BGGradiant { top = GameManager.Parse(top), bottom = GameManager.Parse(bottom) };
        }

        /// <summary>
        /// Builds three panels, Retry, Restart and Share, each holding its own buttons, under one
        /// popup.
        /// </summary>
        static GameResultPopup GameResult(Transform parent, ShareScreenShot share)
        {
            var popup = Add<GameResultPopup>("GameResult", parent);
            popup.shareScreenShot = share;
            popup.Retry = Make("RetryPanel", popup.transform);
            popup.tapSkipBtn = Add<Button>("TapSkip", popup.Retry.transform);
            popup.StarRetryBtn = Add<Button>("StarRetry", popup.Retry.transform);
            Localized("RetryLabel", popup.StarRetryBtn.transform, "Retry");
            popup.ADRetryBtn = Add<Button>("ADRetry", popup.Retry.transform);
            popup.Restart = Make("RestartPanel", popup.transform);
            popup.RestartBtn = Add<Button>("Restart", popup.Restart.transform);
            Localized("RestartLabel", popup.RestartBtn.transform, "Restart");
            popup.MainMenuBtn = Add<Button>("MainMenu", popup.Restart.transform);
            Localized("MainMenuLabel", popup.MainMenuBtn.transform, "Main Menu");
            popup.ShareBtn = Add<Button>("ShareResult", popup.Restart.transform);
            Localized("ShareLabel", popup.ShareBtn.transform, "Share");
            popup.Share = Make("SharePanel", popup.transform);
            popup.PrevBtn = Add<Button>("Prev", popup.Share.transform);
            popup.ShareBtn2 = Add<Button>("ShareNow", popup.Share.transform);
            popup.ScoreText = Label("SharedScore", popup.Share.transform, "");
            return popup;
        }

        /// <summary>
        /// Builds a popup that starts inactive; its labels and buttons are private fields, so they
        /// are filled through Serialized.
        /// </summary>
        static CommonPopup CommonPopup(Transform parent)
        {
            var popup = Add<CommonPopup>("CommonPopup", parent);
            popup.gameObject.SetActive(false);
            Serialized(popup, "titleLabel_", Label("PopupTitle", popup.transform, ""));
            Serialized(popup, "mainContentLabel_", Label("PopupContent", popup.transform, ""));
            var ok = Add<Button>("OK", popup.transform);
            var cancel = Add<Button>("Cancel", popup.transform);
            Serialized(popup, "okBtn_", ok);
            Serialized(popup, "cancelBtn_", cancel);
            Serialized(popup, "okLabel_", Label("OKLabel", ok.transform, ""));
            Serialized(popup, "cancelLabel_", Label("CancelLabel", cancel.transform, ""));
            return popup;
        }

        static void SoundManager()
        {
            // The sound manager is created at the scene root with no parent.
            var sound = new GameObject("SoundManager", typeof(SoundManager)).GetComponent<SoundManager>();
            Serialized(sound, "m_oBGMRoot", Make("BGM", sound.transform, typeof(AudioSource)).transform);
            Serialized(sound, "m_oFXOnceRoot", Make("FXOnce", sound.transform).transform);
            Serialized(sound, "m_oFXLoopRoot", Make("FXLoop", sound.transform).transform);
            // AdvancedOption is a non-public nested type, so it is created by reflection; this
            // needs a parameterless constructor.
            var option = typeof(SoundManager).GetNestedType("AdvancedOption", BindingFlags.NonPublic);
            Serialized(sound, "m_oOption", Activator.CreateInstance(option));
        }

        static GameObject Make(string name, Transform parent, params Type[] components)
        {
            // RectTransform is always the first component, followed by the requested ones in
            // order.
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            // Passing false keeps the new object's local position, rotation and scale, so
            // positions set afterward are relative to the parent.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T Add<T>(string name, Transform parent) where T : Component
        {
            // Returns the new object's component of type T, not the object itself.
            return Make(name, parent, typeof(T)).GetComponent<T>();
        }

        static Text Label(string name, Transform parent, string text)
        {
            var label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        static void Localized(string name, Transform parent, string text)
        {
            // The label's text is set before LangLocalizeSetter is added.
            Label(name, parent, text).gameObject.AddComponent<LangLocalizeSetter>();
        }

        // A private [SerializeField], as the scene file sets it.
        static void Serialized(object target, string field, object value)
        {
            // If no field has that name, GetField returns null and SetValue throws
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
