/*
 * Builds the Main scene from code in a fixed order. The camera comes first, then the level map,
 * whose button count sets the camera's pan bounds. MainController follows with its canvas, logo
 * panel and four unlock buttons, and the controller component itself is added only at the end.
 * LevelMap makes one LevelButton per level that LevelDataManager reports, all sharing one padlock
 * prefab, and States gives any animator a list of half-second states.
 */
using BitBenderGames;
using Egg.Managers;
using Egg.UI;
using Egg.UI.Buttons;
using Egg.UI.Panels;
using Egg.UI.Panels.Level;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The Main scene: the menu camera, the level map (one button per level of LevelData.json, the
    /// walking mini Gilbert) and MainController with its logo panel and the unlock-all buttons.
    /// </summary>
    public static class MainScene
    {
        public const float LevelSpacing = 3f;

        public static void Build()
        {
            var camera = Make.Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographicSize = 5f;
            camera.transform.position = new Vector3(0, 0, -10);
            camera.gameObject.AddComponent<TouchInputController>();
            var touchCamera = camera.gameObject.AddComponent<MobileTouchCamera>();

            LevelMenu menu = LevelMap();
            int count = menu.levelButtons.Count;
            // The pan limits reach two spacings left of the first button and one spacing past the
            // last. With 10 levels the buttons run from x 0 to 27 and the camera may pan from -6
            // to 33.
            touchCamera.boundaryMin = new Vector2(-LevelSpacing * 2, -6f);
            touchCamera.boundaryMax = new Vector2(LevelSpacing * (count + 1), 6f);

            var main = Make.Object("MainController", null, true);
            var canvas = Make.Ui<Canvas>("Canvas", main.transform, 0, 0, 0, 0);
            var logo = Make.Ui<SollaVikLogoPanel>("SollaVikLogoPanel", canvas.transform, 640, 360, 1280, 720);
            logo.gameObject.AddComponent<Image>();

            // The hidden cheat: four invisible buttons along the top edge, pressed left to right.
            var unlock = Make.Ui<RectTransform>("UnlockAllLevels", canvas.transform, 640, 700, 400, 40);
            for (int i = 0; i < 4; i++)
            {
                // i from 0 to 3 gives x offsets of -150, -50, 50 and 150, 100 apart, and each
                // button is told its index and the level menu.
                var btn = Make.Ui<UnlockAllLevelsButton>("btnUnlock" + i, unlock, -150 + i * 100, 0, 100, 40);
                btn.index = i;
                btn.levelMenu = menu;
                btn.animTarget = btn.transform;
            }

            // Added last, as in the scene file, so the level buttons are awake when its Init runs.
            var controller = main.AddComponent<MainController>();
            controller.levelMenu = menu;
            controller.menuCamera = camera;

            Checks.AddExpireBuild(null);
        }

        private static LevelMenu LevelMap()
        {
            var menu = Make.Add<LevelMenu>("LevelMenu");
            menu.miniGilbert = Make.Object("MiniGilbert", menu.transform).transform;
            Make.Add<SpriteRenderer>("Sprite", menu.miniGilbert);
            menu.hardcoreTextUnlock = Make.Add<Animator>("HardcoreText", menu.transform);
            States(menu.hardcoreTextUnlock, "Hidden", "StartVisible", "Show");

            // One padlock prefab, with its animator states and Stars text, is shared by every
            // level button.
            GameObject padlock = Make.Prefab("Padlock");
            States(padlock.AddComponent<Animator>(), "Locked", "Reset", "Open", "Denied");
            Make.Add<TextMeshPro>("Stars", padlock.transform);

            int count = LevelDataManager.GetLevelCount();
            for (int i = 0; i < count; i++)
            {
                LevelData data = LevelDataManager.GetLevelData(i);
                var btn = Make.Add<LevelButton>(data.levelID, menu.transform);
                // Buttons step 3 units right per level and zigzag, with even indexes at y 0 and
                // odd ones at 1.5, so index 4 sits at (12, 0) and index 5 at (15, 1.5).
                btn.transform.position = new Vector3(i * LevelSpacing, i % 2 == 0 ? 0f : 1.5f, 0);
                // Each button's sorting offset is ten times its index, so later buttons get larger
                // offsets: 0, 10, 20 and so on.
                btn.sortingLayerOffset = i * 10;
                btn.animTarget = btn.transform;
                btn.padlockPrefab = padlock;
                Make.Wire(btn);
                States(btn.GetComponent<Animator>(), "Idle", "StartActive", "StartComplete", "StartCompleteDown", "StartDisabled",
                    "Activate", "Complete", "CompleteDown", "Unlock", "Clicked");
                // All four balloon animators start hidden and move to the two-second
                // StarBalloon_Idle after StartVisible or Activate.
                foreach (Animator balloon in new[] { btn.balloon1, btn.balloon2, btn.balloon3, btn.balloonSecret })
                {
                    States(balloon, "StartHidden");
                    balloon.AddState("StarBalloon_Idle", 2f, true);
                    balloon.AddTransition("StartVisible", "StarBalloon_Idle");
                    balloon.AddTransition("Activate", "StarBalloon_Idle");
                }
                foreach (string clip in new[] { "PathDots_StartHidden", "PathDots_StartVisible", "PathDots_Appear" })
                    btn.PathToLevelAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
                menu.levelButtons.Add(btn);
            }
            menu.secretUnlockCameraPos = Make.Object("SecretUnlockCameraPos", menu.transform).transform;
            // The secret-unlock camera spot sits three quarters of the way along the map at height
            // 3, so 10 levels give x 22.5.
            menu.secretUnlockCameraPos.position = new Vector3(count * LevelSpacing * 0.75f, 3f, 0);
            return menu;
        }

        private static void States(Animator animator, params string[] names)
        {
            // Every state gets the same 0.5-second length.
            foreach (string name in names) animator.AddState(name, 0.5f);
        }
    }
}
