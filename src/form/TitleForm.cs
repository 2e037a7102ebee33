/*
 * Runs the title screen. Init loads the title resources, resets sound volumes and game data, and
 * enters the fade-in state. Update then advances a two-state machine timed by frame_, and a key
 * pulse starts a new game or continues a saved one. Confirmation dialogs for exit, the site link
 * and a new game are pushed through the form manager, kept in dialog_, and acted on at the start
 * of the next Update that finds them set. ContinueGame loads the slot stored in system settings
 * and falls back to two raw data sources before showing a failure dialog; Draw layers the tiled
 * background, train, characters, fade overlay, menu board and logo, all placed from frame_ and
 * loopCounter_.
 */
using System;
using ext.util;
using game;
using java.io;
using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.native;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using system.form;
using java.lang;

namespace form {
    /// <summary>
    /// タイトルフォーム
    /// </summary>
    public class TitleForm : MyFormBase {


        /// <summary>
        /// フェードイン状態
        /// </summary>
        private const int STATE_FADE_IN = 0;
        /// <summary>
        /// メニュー表示状態
        /// </summary>
        private const int STATE_MENU = 1;

        /// <summary>
        /// Rows are indexed by state_ in SetSoftLabel; row 0 gives left label 11 and right label 2,
        /// the ids Update tests with IsPushSoftLabel. A third or fourth entry in a row would supply
        /// the middle and option labels; without them those labels are -1.
        /// </summary>
        private static readonly int[][] SOFT_LABELS = new int[][]{
            new int[]{ 11,
                /* 2 */     2          },
        };

        /// <summary>
        /// スタートメニュー
        /// </summary>
        private const int MENU_START = 0;

        /// <summary>
        /// メニューの名前
        /// </summary>
        private static readonly string[] TITLE_NAMES = new string[] { "スタート" };

        /// <summary>
        /// Indexes into resTitle_'s sprite set. RESTITLE_SEB_BG and RESTITLE_SEB_LOG are read from
        /// the seb array directly, and the rest are passed to DrawSeb or DrawSebAnchor.
        /// </summary>
        private const int RESTITLE_SEB_BACK = 0;
        private const int RESTITLE_SEB_BUTTON = 1;
        private const int RESTITLE_SEB_LOG = 2;
        private const int RESTITLE_SEB_LIGHT_EFFECT = 3;
        private const int RESTITLE_SEB_FRONT = 4;
        private const int RESTITLE_SEB_TRAIN = 5;
        private const int RESTITLE_SEB_BG = 6;


        /// <summary>
        /// Holds STATE_FADE_IN or STATE_MENU, and is also the row index into SOFT_LABELS.
        /// </summary>
        private int state_;
        private int selMenu_;
        /// <summary>
        /// X position of the frontmost train car, recomputed every menu-state Update and read by
        /// _draw.
        /// </summary>
        private int trainX_;
        public ResourceManager resTitle_;
        private int wait_;
        /// <summary>
        /// 0 means the intro track has not started yet, 1 means it is waiting for that track's
        /// sound state to reach 3, and 2 means PlayBgm(5) is called every frame.
        /// </summary>
        private int bgmModeStep_;
        /// <summary>
        /// frame_ restarts at 0 on every ChangeState and times the fade and easing. loopCounter_ is
        /// reset only in Init and drives the logo bob, so the bob does not jump when the state
        /// changes.
        /// </summary>
        private int frame_;
        private int loopCounter_;
        /// <summary>
        /// Built on the first non-debug Draw and then reused.
        /// </summary>
        private string ver_;
        /// <summary>
        /// -1 means the long-press key is not being held; any other value is the millisecond time
        /// at which the hold was first seen.
        /// </summary>
        private long logoTouchBegin_;

        /// <summary>
        /// Written into the pushed SubForm's dialogId_ so that Update can tell which confirmation
        /// came back.
        /// </summary>
        private const int DLGID_START_NEW_GAME = 99;
        private const int DLGID_EXIT = 98;
        private const int DLGID_SITE = 97;

        public TitleForm()
            : base(1) {
            // Starts with no long press in progress.
            this.logoTouchBegin_ = -1;
            return;
        }

        /** STRING */
        public override string ToString() {
            return "TitleForm:" + state_;
        }

        /** 初期化 */
        public override bool Init() {
            // ChangeState must run before SetSoftLabel, because SetSoftLabel picks its row from
            // state_.
            base.Init();

            // リソース初期化
            LoadResource();

            // 状態初期化
            ChangeState(STATE_FADE_IN);

            // メニュー選択初期化
            selMenu_ = MENU_START;

            // Drops any save held from an earlier session before InitGameData resets the game
            // data.
            apdat_.save_ = null;
            SetSoftLabel();
            loopCounter_ = 0;

            // 音量の初期化
            SoundPlayer player = SoundPlayer.GetInstance();
            // Each stored setting is multiplied by 51, so a stored 5 gives volume 255. A stored 0
            // also mutes that channel; channel 0 uses setting 3 and channel 1 uses setting 4.
            player.SetVolume(0, apdat_.sysSave_.ints[3] * 51);
            player.SetMute(0, apdat_.sysSave_.ints[3] == 0);
            player.SetVolume(1, apdat_.sysSave_.ints[4] * 51);
            player.SetMute(1, apdat_.sysSave_.ints[4] == 0);

            apdat_.InitGameData();

            // 画面回転
            app_.SetOrientation(apdat_.sysSave_.ints[9]);

            return true;
        }

        /** リソースの読み込み */
        private void LoadResource() {
            if (resTitle_ != null) {
                resTitle_.Dispose();
            }
            // The previous manager, if any, was disposed above, so calling LoadResource again does
            // not leave the old resources alive.
            resTitle_ = new bririlin.unity.ui.ResourceManager(null, null, null, null, null, null, null);
            // Fills the new manager from record 13 of store 1.
            resTitle_.Load(RecordStore.ReadRecord(1, 13), 3);
        }

        /** アップデート */
        public override bool Update() {
            base.Update();

            // Called on every frame so that the three-step BGM sequence advances even while
            // dialogs are open.
            PlayBgm();

            // The dialog is taken and cleared before it is inspected, so each result is handled
            // once. Only a result_ of 0 triggers an action; any other result just discards the
            // dialog.
            if (this.dialog_ != null) {
                SubForm subform = this.dialog_;
                this.dialog_ = null;
                if (subform.dialogId_ == DLGID_EXIT && subform.result_ == 0) {
                    return formMan_.RemoveAllForms();
                } else if (subform.dialogId_ == DLGID_SITE && subform.result_ == 0) {
                    Canvas.OpenBrowser(GameDefines.URL_SITE);
                } else if (subform.dialogId_ == DLGID_START_NEW_GAME && subform.result_ == 0) {
                    this.NewGame();
                }
            }

            // Branches on state_ (fade-in or menu); every other state value falls to default and
            // does nothing.
            switch (state_) {
                case STATE_FADE_IN:
                    // ロゴのフェードインが終わった
                    if ((frame_ > 40) ||
                            canvas_.CheckKeyPulse(1048576)) {
                        // frame_ counts from 0 after ChangeState, so the fade ends on the Update
                        // where frame_ is 41 unless the key pulse ends it sooner.
                        ChangeState(STATE_MENU);
                    }
                    break;
                case STATE_MENU:
                {
                        // 列車移動開始
                        int endX = (view_.GetGameWidth() - 240) / 2 + 180;
                        // endX centres a 240-wide layout and adds 180; for a game width of 480
                        // that is (480 - 240) / 2 + 180 = 300. Graph.Easing is given -50, endX and
                        // frame_.
                        trainX_ = Graph.Easing(-50, endX, 100, frame_, 100);
                        // ゲーム開始
                        if (canvas_.CheckKeyPulse(1048576)) {
                            // Setting 17 of the system save selects the slot, the same value that
                            // ContinueGame reads again.
                            int slot = apdat_.sysSave_.ints[17];
                            Log.Print("slot = " + slot);
                            // 少なくとも最初はセーブデータが無いので NewGame
                            if (!apdat_.SaveDataExists(slot)) {
                                // A missing slot, or a ContinueGame that returns false, leads to
                                // NewGame. After a failed load this pushes the map select on top
                                // of the failure dialog.
                                this.NewGame();
                            } else if (!ContinueGame()) {
                                // ロード失敗
                                this.NewGame();
                            }
                        }
                        break;
                }
                default:
                    break;
            }
            // Each soft-label branch returns the result of the push immediately, so frame_ and
            // loopCounter_ do not advance on that frame.
            if (apdat_.IsPushSoftLabel(2)) {
                dialog_ = SubForm.MakeDialog("ゲームを終了します", "はい\tいいえ", 1, "メッセージ");
                dialog_.dialogId_ = DLGID_EXIT;
                return formMan_.Push(dialog_);
            }
            if (apdat_.IsPushSoftLabel(11)) {
                // When Config.APPLI_TYPE is 0, the message gains an extra first line before the
                // connection text.
                dialog_ = SubForm.MakeDialog((Config.APPLI_TYPE == 0 ? "ゲームを終了して\n" : string.Empty) + "ヒカリネットへ接続します", "はい\tいいえ", 0, "メッセージ");
                dialog_.dialogId_ = DLGID_SITE;
                return formMan_.Push(dialog_);
            }
            if (apdat_.IsPushSoftLabel(24)) {
            }

            // 長押しすると
            if (canvas_.CheckKeyState(33554432)) {
                // The first held frame records the start time. On a later frame that is still
                // held, the elapsed time is at least zero, so the new-game confirmation is pushed;
                // releasing the key resets the marker to -1.
                if (this.logoTouchBegin_ == -1) {
                    this.logoTouchBegin_ = JSystem.CurrentTimeMillis();
                } else if (JSystem.CurrentTimeMillis() - this.logoTouchBegin_ >= 0) {
                    dialog_ = SubForm.MakeDialog("ゲームを始めからプレイしますか？\nセーブデータは消されません", "はい\tいいえ", 1, "メッセージ");
                    dialog_.dialogId_ = DLGID_START_NEW_GAME;
                    return Push(dialog_);
                }
            } else {
                this.logoTouchBegin_ = -1;
            }

            // Reaching MAX_VALUE folds back to 0, so both counters stay in 0 to MAX_VALUE - 1 and
            // the next increment cannot overflow.
            frame_ = (frame_ + 1) % JInteger.MAX_VALUE;
            loopCounter_ = (loopCounter_ + 1) % JInteger.MAX_VALUE;

            return true;
        }


        /// <summary>
        /// 状態チェンジ
        /// </summary>
        /// <param name="state">状態</param>
        private void ChangeState(int state) {
            // Resetting frame_ restarts every frame-based animation and timer from 0 in the new
            // state.
            state_ = state;
            frame_ = 0;
        }

        /// <summary>
        /// ソフトラベルの設定
        /// </summary>
        public void SetSoftLabel() {
            // Only the first two entries of the row are required; missing middle or option entries
            // become -1 before the four-argument overload is called.
            int left = SOFT_LABELS[state_][0];
            int right = SOFT_LABELS[state_][1];
            int middle = (SOFT_LABELS[state_].Length > 2) ? SOFT_LABELS[state_][2] : -1;
            int option = (SOFT_LABELS[state_].Length > 3) ? SOFT_LABELS[state_][3] : -1;
            SetSoftLabel(left, right, middle, option);
        }

        /// <summary>
        /// 新規ゲーム
        /// </summary>
        private void NewGame() {
            // Pushes the map-select form above the title with false and true as its arguments.
            this.Push(SubForm.CreateMapSelect(false, true));
        }

        /// <summary>
        /// ゲームの続行
        /// </summary>
        private bool ContinueGame() {
            // currentSaveSlot_ is set before the existence check, so it points at the chosen slot
            // even when this method returns false.
            int slot = apdat_.sysSave_.ints[17];
            main.AppData.currentSaveSlot_ = slot;
            if (!apdat_.SaveDataExists(slot)) {
                Log.Println("[TitleForm.ContinueGame] セーブデータが無い");
                return false;
            }
            try {
                // ソフトボタンを消去
                canvas_.SetSoftLabel(string.Empty, string.Empty, null, null);
                // The soft labels are blanked and refreshed before the load starts, so the title's
                // labels are not shown during loading.
                canvas_.UpdateSoftLabel();

                // ゲームロード
                if (apdat_.reservedAllInit_) {
                    // A full reset runs only when reservedAllInit_ is set; InitGameData runs in
                    // every case.
                    apdat_.AllInit();
                }
                apdat_.InitGameData();

                try {
                    // Loading by slot with null data comes first; any exception switches to the
                    // two raw-data fallbacks below.
                    apdat_.LoadGame(slot, null);
                } catch (Exception e) {
                    // 新規データで DB から読み込む
                    bool success = false;
                    // Pass 0 reads record 23 + slot from store 0, and pass 1 reads the plugin
                    // preference "save" + slot. A null or empty result moves on to the next
                    // source, and an exception inside a pass is swallowed.
                    for (int i = 0; i < 2; i++) {
                        try {
                            byte[] data = null;
                            // DB にセーブしてある場合
                            if (i == 0) {
                                data = RecordStore.ReadRecord(0, 23 + slot);
                            // Android の場合、PlayerPreference にセーブしてある可能性がある
                            } else if (i == 1) {
                                data = BririlinPlugin.GetPreference("save" + slot);
                            }
                            if (data == null || data.Length <= 0) {
                                continue;
                            }
                            // Parsing the data into a throwaway Property first lets data that
                            // fails to parse throw here, before LoadGame sees it; the catch then
                            // moves on to the next source.
                            bririlin.unity.util.Property testProperty = new bririlin.unity.util.Property(main.AppData.defSaveP_, main.AppData.defSaveI_, main.AppData.defSaveL_, main.AppData.defSaveS_, main.AppData.defSaveB_);
                            testProperty.Load(data);
                            testProperty = null;
                            apdat_.LoadGame(slot, data);
                            // DB にセーブ
                            RecordStore.WriteRecord(0, 1 + slot, data);
                            // The data that loaded is also written to record 1 + slot of store 0,
                            // and success stops the loop.
                            success = true;
                            break;
                        } catch (Exception) {
                        }
                    }
                    if (!success) {
                        // When neither source worked, the original LoadGame exception is rethrown
                        // and the outer catch reports it.
                        throw e;
                    }
                }

                // OnGameLoaded runs before the current form changes to the game form.
                apdat_.OnGameLoaded();

                formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
            } catch (Exception ex) {
                // On any failure the partly loaded save is cleared, the error is logged, a
                // load-failure dialog is pushed, and false is returned.
                apdat_.save_ = null;

                Log.Info(ex);
                formMan_.Push(SubForm.MakeDialog("ロードに失敗しました", "了解", 0, "メッセージ"));

                return false;
            }
            return true;
        }

        /// <summary>
        /// Intended to be called every frame. Step 1 advances only when track 4's sound state
        /// equals 3; from then on PlayBgm(5) is requested on every call.
        /// </summary>
        public void PlayBgm() {
            // タイトルのBGM
            if (bgmModeStep_ == 0) {
                apdat_.PlayBgm(4);
                bgmModeStep_ = 1;
            } else if (bgmModeStep_ == 1) {
                if (apdat_.resSound_.sound[4].GetState() == 3) {
                    bgmModeStep_ = 2;
                }
            } else if (bgmModeStep_ == 2) {
                apdat_.PlayBgm(5);
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="g">グラフィック</param>
        public override void Draw(Graphics g) {
            base.Draw(g);
            try {
                // An exception inside _draw is logged and swallowed, so the version text and the
                // language button are still drawn on that frame.
                this._draw(g);
            } catch (Exception e) {
                Log.Info(e);
            }

            // バーション情報
            if (!Config.DEBUG) {
                // APPLI_VERSION is split into hundreds and a two-digit remainder; for example 123
                // becomes "ver [1.23]" and 105 becomes "ver [1.05]".
                if (ver_ == null) {
                    ver_ = "ver [" +
                            (main.AppData.APPLI_VERSION / 100) + "."  +
                            (StringUtil.FormatString(JString.ValueOf(main.AppData.APPLI_VERSION % 100), 2, '0')) +
                            "]";
                }
                g.PushFont(10);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawStringBold(ver_, 2, 2, main.AppData.ColorBlack);
                g.PopFont();
            }
            // コンフィグモードのときは常に表示してみる
            if (Config.DEBUG && Config.SHOW_DEBUG && !Config.PTW && !formMan_.IsPause()) {
                g.SetColor(main.AppData.ColorRed);
                string code = Language.GetLanguageCode();
                if (code == null) {
                    code = " null ";
                }
                g.DrawString("DEBUG MODE[" + code + "]", 2, 2, 1);
                g.DrawStringBold("__BUILD_TIMESTAMP__", 2, 19, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), 1);
            }

            // The language button appears only for a non-Japanese language when
            // GameDefines.NoLanguageFrom is false; pressing it switches the current form to the
            // boot form.
            if (!Language.Japanese() && !GameDefines.NoLanguageFrom) {
                LanguageForm.DrawButton(g, delegate () {
                    formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);
                }, 20);
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="g">グラフィック</param>
        private void _draw(Graphics g) {
            #region imports
            // All layout below is computed from the current game size, so it adapts to both
            // orientations.
            int gameWidth = view_.GetGameWidth();
            int gameHeight = view_.GetGameHeight();
            #endregion

            // The background is tiled across the whole screen, outside the 480-wide clip pushed
            // below.
            Lib.DrawRepeatSeb(g, resTitle_.seb[RESTITLE_SEB_BG], 0, 0, gameWidth, gameHeight);

            // During fade-in offY comes from Graph.Easing between 100 and 0 over frame_; in the
            // menu state it stays 0.
            int offY = 0;
            if (state_ == STATE_FADE_IN) {
                offY = Graph.Easing(100, 0, 35, frame_, 100);
            }
            // 画面を透かして手前に出す
            g.PushImageClip((gameWidth - 480) / 2, -offY, 480, gameHeight);
            {
                // The origin moves down by offY while the clip moved up by the same amount, so the
                // scene slides while the clipped window stays on screen.
                g.PushOrigin(g.GetOriginX(), offY, false);

                // The back layer is anchored at the bottom centre; the front layer below uses the
                // same anchor.
                resTitle_.DrawSebAnchor(g, gameWidth / 2, gameHeight, RESTITLE_SEB_BACK, 66);
                // 列車
                for (int i = 2; i >= 0; i--) {
                    // Three cars are drawn at trainX_ - 240, trainX_ - 120 and trainX_, all 70
                    // pixels above the bottom.
                    resTitle_.DrawSeb(g,
                            trainX_ - i * 120,
                            gameHeight - 80 + 10,
                            RESTITLE_SEB_TRAIN);
                }
                // offL pushes the front layer and the characters down during fade-in, eased from
                // 40 toward 0.
                int offL = 0;
                if (state_ == STATE_FADE_IN) {
                    offL = Graph.Easing(40, 0, 35, frame_, 80);
                }
                resTitle_.DrawSebAnchor(g, gameWidth / 2, gameHeight + offL, RESTITLE_SEB_FRONT, 66);
                // offX is the left edge of a centred 240-wide band. Two characters stand at 16 and
                // 32 and two at 208 and 224 inside it, all animated from frame_.
                int offX = (gameWidth - 240) / 2;

                // 人
                    apdat_.DrawChara(g, offX + 16, gameHeight - 59 + offL, 38, frame_, 38, 100);
                    apdat_.DrawChara(g, offX + 32, gameHeight - 59 + offL, 38, frame_, 37, 100);
                    apdat_.DrawChara(g, offX + 208, gameHeight - 59 + offL, 39, frame_, 34, 100);
                    apdat_.DrawChara(g, offX + 224, gameHeight - 59 + offL, 39, frame_, 28, 100);

                // Only the origin is popped here; the clip stays active for the light effect, fade
                // and menu drawn next.
                g.PopOrigin();
            }
            // ライトエフェクト
            g.SetRenderMode(1, 255, 255);
            // The light effect is drawn under render mode 1 with both parameters at 255, and the
            // default mode is restored right after.
            resTitle_.DrawSeb(g, 0, 0, RESTITLE_SEB_LIGHT_EFFECT);
            g.SetRenderMode();

            // 初回のフェードイン
            if (state_ == STATE_FADE_IN) {
                // A white full-screen overlay is drawn only in the fade-in state, with its alpha
                // from Graph.Easing between 255 and 0 over frame_.
                int alpha = Graph.Easing(255, 0, 20, frame_, -100);
                Lib.FillAlpha(g, main.AppData.ColorWhite, 0, 0, gameWidth, gameHeight, alpha);
            }

            // Landscape places the menu 70 pixels above the bottom and portrait places it 125
            // above, so the board clears the scene in both orientations.
            bool isHorizontal = gameWidth > gameHeight;

            // メニュー表示
            if (state_ == STATE_MENU) {
                int centerX = gameWidth / 2;
                int centerY = gameHeight - (isHorizontal ? 70 : 125);
                // メニューボード
                resTitle_.DrawSebAnchor(g, centerX, centerY, RESTITLE_SEB_BUTTON, 2);
                // メニュー項目
                g.SetColor(99, 76, 55);
                g.PushFont(20);
                g.DrawStringBold("スタート", centerX, centerY + 23 , Lib.GetColorOfRGB(255, 236, 206), 34);
                g.PopFont();

            }

            // ロゴ
            if (state_ == STATE_MENU) {
                // The logo's x comes from the same centred 240-wide band as the characters.
                int seX = (gameWidth - 240) / 2;

                // The sine of loopCounter_ * 10 is scaled by 2 and truncated to an int, which
                // gives the logo's small vertical bob.
                int sei = (int)(bririlin.unity.m3d4.util3d.FastMath.Sin(loopCounter_ * 10) * 2);
                apdat_.DrawSebScale(g, seX, sei, resTitle_.seb[RESTITLE_SEB_LOG], 0, 240, 155);
            }
            // This closes the clip pushed at the start of the scene, after the logo has been
            // drawn.
            g.PopImageClip();

            // メニューのタッチ領域
            surface.GameView.AddTouch(2, TouchOption.Create(2));
        }

        /// <summary>
        /// 再開
        /// </summary>
        /// <returns>bool</returns>
        public override bool Resume() {
            // Nothing is reloaded on resume; state and resources carry on as they were.
            base.Resume();
            return true;
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <returns>bool</returns>
        public override bool Finish() {
            base.Finish();
            // The field is nulled after Dispose, so a later Finish or LoadResource does not
            // dispose the same manager twice.
            if (resTitle_ != null) {
                resTitle_.Dispose();
                resTitle_ = null;
            }
            return true;
        }

        /// <summary>
        /// 値取得
        /// </summary>
        /// <param name="type">種別</param>
        /// <param name="index">項目番号</param>
        /// <returns>値</returns>
        public override int GetTouchValue(int type, int index) {
            // Masking with 0xffff0000 keeps only the upper 16 bits, so 0x30005 becomes 0x30000 and
            // returns selMenu_ whatever the index is. Other masked types are passed on to the base
            // class.
            type = (int)(type & 0xffff0000);
            switch (type) {
                case 0x30000: return selMenu_;
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// 値設定
        /// </summary>
        /// <param name="type">種別</param>
        /// <param name="value">値</param>
        public override void SetTouchValue(int type, int value) {
            // Uses the same mask as GetTouchValue; note that the base class receives the masked
            // type, not the original value.
            type = (int)(type & 0xffff0000);
            switch (type) {
                case 0x30000: selMenu_ = value; break;
                default: base.SetTouchValue(type, value); break;
            }
        }

        /// <summary>
        /// タッチイベント
        /// </summary>
        /// <param name="e">イベント</param>
        public override bool OnTouchEvent(TouchEvent e) {
            // Returns false exactly when LanguageForm.OnTouchEvent returns false; every other
            // event returns true without further handling.
            if (!LanguageForm.OnTouchEvent(e)) {
                return false;
            }
            return true;
        }

    }

}
