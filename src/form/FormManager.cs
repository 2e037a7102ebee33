/*
 * Lazily-created singleton that extends the base form manager with frame pacing, FPS measurement,
 * vibration timing and per-phase timing. PreUpdate and PreDraw stamp startTime_, and Updated and
 * Drawn turn it into update and draw durations stored on the app data. After each update, Updated
 * busy-waits until the frame interval derived from the target FPS has passed, then counts frames
 * per second and advances the vibration state machine. The rest are stack helpers for removing
 * forms, drawing the form below the top, finding sub-forms and a separate temporary stack.
 */
namespace form
{
    using java.lang;
    using bririlin.unity.form;
    using bririlin.unity.ui;
    using System;
    using System.Collections.Generic;

    public partial class FormManager : FormManagerBase
    {
        private static form.FormManager instance_ = null;

        public static form.FormManager GetInstance()
        {
            if(instance_ == null) {
                instance_ = new form.FormManager();
            }
            return instance_;
        }

        private long oldTime_;
        private long fpsTime_;
        private bool fpsUnlimited_;
        private int tagFps_;
        private int fps_;
        private int frameCount_;
        private int vibeTime_;
        private int vibeFlag_;
        private long startTime_;
        private int lastTopFormId_;
        private Stack<FormBase> tmpStack_;

        internal FormManager()
        {
            oldTime_ = JSystem.CurrentTimeMillis();
            // The stored value is offset by one, so 20 becomes tagFps_ 21 and Updated waits 1000 /
            // 21 = 47 ms per frame.
            SetTargetFps(20);
            fps_ = 1;
            lastTopFormId_ = -1;
            tmpStack_ = new Stack<FormBase>();
        }

        public override void Resume()
        {
            base.Resume();
        }

        protected override void PreUpdate()
        {
            base.PreUpdate();
            FormBase form = GetTopForm();
            // When a type-0 sub-form is on top and the previous top was the SE_LEVELUP form, its
            // touchInvalidTime_ is reset to now.
            if(form.GetId() == (int)Form.SUB) {
                SubForm sf = (SubForm)form;
                if(lastTopFormId_ == (int)Form.SE_LEVELUP
                && sf.type_ == 0) {
                    sf.touchInvalidTime_ = JSystem.CurrentTimeMillis();
                }
            }
            lastTopFormId_ = form.GetId();
            startTime_ = JSystem.CurrentTimeMillis();
        }

        protected override void Updated()
        {
            main.AppData ad = main.AppData.GetInstance();
            main.AppData.updateTime_ = JSystem.CurrentTimeMillis() - startTime_;
            int tagFps = tagFps_;
            ad.PlaySeFinal();
            // With the debug flag and key 0x400 held, the wait becomes 1000 / 1 = 1000 ms per
            // frame.
            if(bririlin.common.cfg.Config.DEBUG_SLOW && Canvas.GetInstance().CheckKeyState(0x400)) {
                tagFps = 1;
            }

            int wait = 1000 / tagFps;
            if(!fpsUnlimited_) {
                try {
                    Canvas cv = Canvas.GetInstance();
                    bririlin.unity.surface.SurfaceManagerBase sm = cv.GetSurfaceManager();
                    // The 0 <= elapsed check ends the wait if the clock moves backwards, so the
                    // loop cannot spin indefinitely.
                    while(0L <= (JSystem.CurrentTimeMillis() - oldTime_) && (JSystem.CurrentTimeMillis() - oldTime_ < wait)) {
                        JThread.Sleep(0L);
                        sm.CheckScreenRotation();
                    }
                } catch(System.Exception) {
                }
            }

            long spentTime = JSystem.CurrentTimeMillis() - oldTime_;
            oldTime_ = JSystem.CurrentTimeMillis();
            // A negative elapsed time from a clock jump is replaced by the nominal wait so the
            // vibration countdown stays sane.
            if(spentTime < 0) {
                spentTime = wait;
            }
            // Frames are counted over one-second windows; the frame that closes a window is not
            // counted, and fps_ is floored at 1.
            if(JSystem.CurrentTimeMillis() - fpsTime_ >= 1000L) {
                fps_ = frameCount_;
                if(fps_ <= 0)
                    fps_ = 1;
                frameCount_ = 0;
                fpsTime_ = JSystem.CurrentTimeMillis();
            } else {
                ++frameCount_;
            }
            #region 振動
            // State 1 starts the device vibration with a fixed 100 and moves to state 2, which
            // counts vibeTime_ down by each frame's elapsed time until it reaches zero.
            switch(vibeFlag_) {
                default:
                    break;
                case 1:
                    Canvas.Vibrator(100);
                    vibeFlag_ = 2;
                    break;
                case 2:
                    vibeTime_ -= (int)spentTime;
                    if(vibeTime_ <= 0) {
                        vibeFlag_ = 0;
                        vibeTime_ = 0;
                    }
                    break;
            }
            #endregion
            ad.Update24Ad();
            base.Updated();
        }

        protected override void PreDraw()
        {
            base.PreDraw();
            startTime_ = JSystem.CurrentTimeMillis();
        }

        protected override void Drawn()
        {
            base.Drawn();
            main.AppData.drawTime_ = JSystem.CurrentTimeMillis() - startTime_;
        }

        public int GetFps()
        {
            return fps_;
        }

        public void StartVibrator(int ms)
        {
            vibeFlag_ = 1;
            vibeTime_ = ms;
        }

        public void StopVibrator()
        {
            vibeFlag_ = 0;
        }

        public void SetTargetFps(int fps)
        {
            // GetTargetFps subtracts the same one, so the pair round-trips the caller's value.
            tagFps_ = fps + 1;
        }

        public int GetTargetFps()
        {
            return tagFps_ - 1;
        }

        public bool RemoveForm(FormBase form)
        {
            try {
                // Every stack entry equal to the form is visited; an entry is removed only if its
                // Finish returns true.
                for(int i = 0; i < formStack_.Size(); i++) {
                    if(!formStack_.ElementAt(i).Equals(form)) {
                        continue;
                    }
                    if(form.Finish()) {
                        formStack_.RemoveElementAt(i);
                    }
                    // For the main window, garbage collection, a yield and a 100 ms sleep follow
                    // the removal.
                    if(form.CheckMainWindow()) {
                        JSystem.Gc();
                        JThread.Yield();
                        JThread.Sleep(100L);
                    }
                }
            } catch(Exception) {
                return false;
            } finally {
                // Runs even after an exception, so the current form is always cleared. The method
                // reports false only when an exception was thrown.
                currentForm_ = null;
            }
            return true;
        }

        public void DrawBackForm(Graphics g)
        {
            // The form just below the top of the stack is drawn, so nothing happens with fewer
            // than two forms.
            int size = formStack_.Size();
            if(size < 2)
                return;
            FormBase form = (FormBase)formStack_.ElementAt(size - 2);
            form.Draw(g);
        }

        public SubForm GetSubForm(int type)
        {
            // Returns the first sub-form by stack index whose type_ matches, or null if none.
            for(int i = 0; i < formStack_.Size(); i++) {
                FormBase b = (FormBase)formStack_.ElementAt(i);
                if(b.GetId() != (int)Form.SUB) {
                    continue;
                }
                SubForm sform = (SubForm)b;
                if(sform.type_ == type) {
                    return sform;
                }
            }
            return null;
        }

        public bool IsDrawAll()
        {
            return drawall_;
        }

        public void PushTmpStack(FormBase form)
        {
            tmpStack_.Push(form);
        }

        public FormBase PopTmpStack()
        {
            // An empty temporary stack yields null rather than throwing.
            if(tmpStack_.Count == 0)
                return null;
            return tmpStack_.Pop();
        }

        protected override bool DoTerminationDialog()
        {
            UnityEngine.Debug.LogWarning("DoTerminationDialog");
            // When the SDK quit flag is set, the SDK's own quit call replaces the base dialog and
            // false is returned.
            if(GameDefines.B_NeedCallSDKQuit) {
                TalkingDataGA.DoSDKCallQuit();
                return false;
            } else {
                return base.DoTerminationDialog();
            }
        }
    }
}
