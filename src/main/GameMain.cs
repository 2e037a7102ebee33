/*
 * Unity entry point. Start creates the core singletons, registers the game view and gamepad
 * surfaces, and loads gamepad data from record store 1. It then pushes a DummyForm, and every
 * frame after that updates and draws the form stack.
 */
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using form;
using surface;
using UnityEngine;

namespace main
{
    /// <summary>
    /// ゲームの開始。本体を作り、ダミー画面を積んで、毎フレーム画面を一つ進める。
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        private FormManager formMan_;

        public void Start()
        {
            new IApplication();
            Canvas.GetInstance();
            SurfaceManager sm = new SurfaceManager();
            sm.AddSurface(GameView.GetInstance());
            sm.AddSurface(GamePad.GetInstance());
            RecordStore rs = RecordStore.OpenRecordStore(1);
            GamePad.Load(new JarInflater(rs.ReadRecord(0)));
            rs.CloseRecordStore();
            AppData.GetInstance();
            formMan_ = FormManager.GetInstance();
            formMan_.Push(new DummyForm());
        }

        public void Update()
        {
            // Update runs before Draw, so each frame shows the state just computed.
            formMan_.Update();
            formMan_.Draw();
        }
    }
}
