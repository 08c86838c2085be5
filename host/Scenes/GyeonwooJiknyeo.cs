// The GyeonwooJiknyeo scene: intro, the play panel (stage container, the stage-clear view with one child per stage,
// time, BGM and stage texts, the character with its wrong mark and two life icons, the five key buttons, manual and
// restart), two stage-group prefabs of five key items per stage, the result with its share handler, manual.
using System.Collections.Generic;
using System.Linq;
using PelveTia.GyeonwooJiknyeo;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class GyeonwooJiknyeoScene
    {
        /// <summary>
        /// Stages sets the number of clear views and stage slots. Keys sets the items per group.
        /// The five key buttons, handlers and sprite names are fixed arrays of five, so changing
        /// Keys alone does not change them.
        /// </summary>
        const int Stages = 3, Keys = 5;

        public static void Build(SceneBuilder b)
        {
            GameObject canvas = b.Canvas();
            var manager = b.Add<GameManager>(new GameObject("GameManager"));

            GameObject intro = b.Intro(canvas, "견우와 직녀", manager, "OnStartButton", "OnManualButton");

            GameObject play = b.Ui("Play", canvas);
            b.Add<AudioSource>(play);
            // GamePlay exists before its fields are set, so the clear-view and key buttons below
            // can target it. Its fields are supplied at 119.
            var gamePlay = b.Add<GamePlay>(play);
            GameObject container = b.Ui("StageContainer", play, 0, 100, 1500, 200);
            GameObject clear = b.Ui("StageClearView", play, active: false);
            for (int i = 0; i < Stages; i++)
            {
                // All clear views share one position and size and overlap, e.g. ClearStage1 to
                // ClearStage3. Every one of their next buttons calls the same handler.
                GameObject view = b.Image("ClearStage" + (i + 1), clear, 0, 0, 900, 500).gameObject;
                b.Text("ClearText", view, $"{i + 1}단계 성공!", 0, 100);
                b.Button("NextStageButton" + (i + 1), view, 0, -150, gamePlay, "OnStageClearNextButton");
            }
            var slider = b.Ui("TimeSlider", play, 0, 480, 1000, 30).AddComponent<Slider>();
            GameObject character = b.Image("Character", play, -800, 100, 150, 200).gameObject;
            GameObject wrong = b.Image("Wrong", character, 0, 150, 80, 80).gameObject;
            // The controller gets this container's transform, not the icons. The two icons sit to
            // its left at x -165 and -284.
            GameObject lives = b.Ui("LifeObjects", character, 0, 0, 10, 10);
            b.Image("Life1", lives, -165, -16, 80, 80);
            b.Image("Life2", lives, -284, -16, 80, 80);
            var controller = b.Add<GyeonwooCharacterController>(character, ("wrongObject", wrong), ("lifeObjects", lives.transform));
            string[] handlers = { "OnLeftButtonClick", "OnRightButtonClick", "OnUpButtonClick", "OnDownButtonClick", "OnSpaceButtonClick" };
            string[] names = { "LeftButton", "RightButton", "UpButton", "DownButton", "SpaceButton" };
            // handlers[i] pairs with names[i] by index. x = -500 + 250·i places the buttons at
            // -500, -250, 0, 250 and 500.
            var buttons = names.Select((n, i) => b.Button(n, play, -500 + 250 * i, -400, gamePlay, handlers[i]).gameObject).ToArray();
            b.Button("PlayManualButton", play, 850, 400, gamePlay, "OnShowManual");
            b.Button("RestartButton", play, 850, 280, gamePlay, "OnRestartButton");

            // The order left, right, up, down, space matches the button order above.
            string[] keyNames = { "key_left", "key_right", "key_up", "key_down", "key_space" };
            var slots = new List<StageGroupSlot>();
            for (int s = 0; s < Stages; s++)
                slots.Add(new StageGroupSlot { candidates = new[] { Group(b, $"Stage{s + 1}A"), Group(b, $"Stage{s + 1}B") } });
            // The sprites keep the keyNames order.
            b.Add<GamePlay>(play, ("stageGroupSlots", slots), ("stageContainer", container.transform),
                ("typeSprites", keyNames.Select(n => b.Sprite(n)).ToArray()), ("stageClearView", clear),
                ("remainingTimeSlider", slider), ("remainingTimeText", b.Text("TimeText", play, "", 700, 480)),
                ("currentStageAudioFileText", b.Text("BgmText", play, "", -600, 480, 500)),
                ("testCurrentStageText", b.Text("StageText", play, "", 0, 400, 500, 100)),
                ("characterController", controller), ("joystickButtons", buttons));

            GameObject resultObject = b.Image("Result", canvas, 0, 0, 1600, 900).gameObject;
            GameObject cleared = b.Image("ClearedSign", resultObject, 0, 200, 600, 200).gameObject;
            GameObject share = b.Ui("ShareUI", resultObject, 0, 0, 400, 150);
            var handler = b.Add<ResultShareHandler>(resultObject, ("gameName", "견우직녀"), ("shareUI", share));
            b.Button("InstagramButton", share, -100, 0, handler, "OnInstagramShareButton");
            b.Button("FacebookButton", share, 100, 0, handler, "OnFacebookShareButton");
            b.Button("CaptureButton", resultObject, -450, -350, handler, "OnCaptureButton");
            b.Button("ShareButton", resultObject, -150, -350, handler, "OnShareButton");
            // ResultManager and the share handler live on the same Result object. Reset targets
            // ResultManager, while Retry below restarts through GamePlay.
            var result = b.Add<ResultManager>(resultObject, ("missionClearedSign", cleared));
            b.Button("ResetButton", resultObject, 150, -350, result, "OnResetButton");
            b.Button("RetryButton", resultObject, 450, -350, gamePlay, "OnRestartButton");

            GameObject manual = b.Manual(canvas, "화면에 나온 화살표와 스페이스 키를 차례로 눌러 오작교를 건너요", manager, "CloseManual");

            b.Add<GameManager>(manager.gameObject, ("introPanel", intro), ("playPanel", gamePlay), ("resultPanel", result), ("manualPanel", manual));
        }

        // A stage-group prefab: five key items in a row, each with its (hidden) key text and its arrow image last.
        static GyeonwooStageGroup Group(SceneBuilder b, string name)
        {
            // The group is 1500x200, the same size as the stage container at 94, so a group laid
            // in it fills it.
            GameObject group = b.Prefab(name, 1500, 200);
            for (int k = 0; k < Keys; k++)
            {
                // x = -600 + 300·k gives -600 to 600. With 160-wide keys, the outer edges reach
                // ±680, inside the group's ±750.
                GameObject key = b.Image("Key" + (k + 1), group, -600 + 300 * k, 0, 160, 160).gameObject;
                // The key text sits below its key, spanning y -120 to -80.
                var text = b.Text("KeyText", key, "", 0, -100, 160, 40);
                b.Image("Arrow", key, 0, 0, 120, 120);
                b.Add<GyeonwooKeyItem>(key, ("keyText", text));
            }
            // The group prefab is handed back as its GyeonwooStageGroup component, which is what
            // the stage slots hold.
            return b.Add<GyeonwooStageGroup>(group);
        }
    }
}
