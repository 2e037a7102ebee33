/*
 * Runs an in-game debug menu with five screens chosen by state_: a scrolling list of debug
 * actions, a character sprite viewer, an image atlas viewer and two speech-balloon galleries. Each
 * frame, Update reads pad keys through canvas_, then changes shared game state held in apdat_
 * (save slots, models, maps, flags) or pushes and pops other forms, and finally advances the frame
 * counters. Draw then renders the current screen and registers its touch areas. The list's labels
 * come from GetText and its actions from a chain in Update, matched only by position, so the two
 * must keep the same order. Touches reach select_ and scrollValue_ through GetTouchValue and
 * SetTouchValue.
 */
using System;
using System.Linq;

using main;
using static main.AppData;
using ext.util;
using data;
using game;

using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.common.cfg;

namespace form
{
    public sealed class DebugForm : MyFormBase
    {
        /// <summary>
        /// Screen ids for state_. STATE_MAIN is also the index of the only page GetText builds. The
        /// other screens draw their own content and return to STATE_MAIN on soft key 3 in Update.
        /// </summary>
        const int STATE_MAIN = 0;
        const int STATE_CHARA = 1;
        const int STATE_ATLAS = 2;
        const int STATE_FUKIDASHI = 3;
        const int STATE_FUKIDASHI2 = 4;

        /// <summary>
        /// Index values for platform_, which also index PLATFORMS and PLATFORM_NAMES. Update cycles
        /// platform_ over the first two with modulo 2.
        /// </summary>
        const int PLATFORM_ANDROID = 0;
        const int PLATFORM_IOS = 1;
        const int PLATFORM_END = 2;

        /// <summary>
        /// ITEM_MENU_MAX is the number of list rows shown at once, used by both the scroll
        /// arithmetic in Update and the row loop in Draw. PAGE_ITEM_MAX sets the gallery page
        /// counts below. Draw derives the gallery row count from the view height, PAGE_LABEL_HEIGHT
        /// and PAGE_ITEM_HEIGHT.
        /// </summary>
        const int ITEM_MENU_MAX = 12;
        const int PAGE_ITEM_MAX = 15;
        const int PAGE_COLUMN_MAX = 3;
        const int PAGE_LABEL_HEIGHT = 12;
        const int PAGE_ITEM_HEIGHT = 34;


        /// <summary>
        /// Current screen, one of the STATE_ constants. ChangeState also clears select_, while the
        /// direct assignments in Update keep it.
        /// </summary>
        int state_;
        /// <summary>
        /// Highlighted row in GetText()[STATE_MAIN]. Update wraps it between 0 and the row count
        /// minus one, and touches can write it through SetTouchValue.
        /// </summary>
        int select_;
        /// <summary>
        /// First visible row of the list. Key input keeps it between 0 and the row count minus
        /// ITEM_MENU_MAX, so a full window of rows always fits.
        /// </summary>
        int scrollValue_;
        /// <summary>
        /// Counts Update calls. Draw uses frame_ / 10 % 2 (frame_ / 5 % 2 in the atlas screen) to
        /// nudge the touch arrows by one pixel on alternating intervals.
        /// </summary>
        int frame_;
        /// <summary>
        /// Steps once every tenth frame_ and drives the one-pixel bob of the selection arrow.
        /// </summary>
        int frame2_;
        /// <summary>
        /// Index into apdat_.mapList_ for the map-change row; decide passes it to NewGame.
        /// </summary>
        int mapIndex_;
        bool soundAuto_;
        int dialogIndex_;
        int eventMsgIndex_;
        int talkIndex_;
        int newsIndex_;
        int mapSelectMenuIndex_;
        int mailIndex_;
        int charaIndex_;
        int chipModelIndex_;
        int carModelIndex_;
        int routeIndex_;
        /// <summary>
        /// Hours passed to ProgressAllResearches. It starts at 1 and cycles through 0..998 on left
        /// and right.
        /// </summary>
        int researchProgressTime_ = 1;
        int bgmIndex_;
        int seIndex_;
        /// <summary>
        /// Animation frame for the character viewer. It is reset to 0 whenever the shown character
        /// changes, so the sprites restart from their first frame.
        /// </summary>
        int sebFrame_;
        /// <summary>
        /// Character shown in STATE_CHARA, an index into apdat_.characters_ kept apart from
        /// charaIndex_, which the discovery row uses.
        /// </summary>
        int characterIndex_;

        /// <summary>
        /// Index into apdat_.rankingData_. The rank handed to the ranking-bonus form is 100 minus
        /// this value.
        /// </summary>
        int rankingIndex_;

        /// <summary>
        /// Index into apdat_.eventData_. Cycling steps over null slots.
        /// </summary>
        int eventIndex_;

        /// <summary>
        /// Atlas shown in STATE_ATLAS, wrapped to ImageAtlasManager's atlas count.
        /// </summary>
        int atlasIndex_;

        /// <summary>
        /// Selected platform index. Init derives it from Config.APPLI_TYPE, and the platform row
        /// writes it back through PLATFORMS.
        /// </summary>
        int platform_;

        /// <summary>
        /// Current page in both balloon galleries. It is reset to 0 when either gallery is entered
        /// and wrapped with that gallery's own page count.
        /// </summary>
        int fukidashiPage_;


        /// <summary>
        /// Mail previewed at the bottom of the list while menu row 77 is highlighted.
        /// </summary>
        int mailPopupIndex_;
        /// <summary>
        /// Tutorial entry drawn at the bottom of the list while menu row 78 is highlighted.
        /// </summary>
        int tutorialIndex_;


        /// <summary>
        /// APPLI_TYPE values written for each platform_ index: 2 for the Android entry and 3 for
        /// iOS. Init treats only 2 as Android, so any other starting value shows iOS.
        /// </summary>
        static readonly int[] PLATFORMS = { 2, 3, };
        static readonly string[] PLATFORM_NAMES = { "Android", "iOS", };

        /// <summary>
        /// Ceiling division of the balloon text count by PAGE_ITEM_MAX. For example, 40 texts give
        /// (40 + 14) / 15 = 3 pages, and 45 texts give 59 / 15 = 3 pages.
        /// </summary>
        static readonly int FUKIDASHI_PAGE_MAX = (AppData.FUKIDASHITEXT.Length + (PAGE_ITEM_MAX - 1)) / PAGE_ITEM_MAX;

        /// <summary>
        /// Sample texts for the second gallery. Each is drawn with the color at the same index in
        /// DEBUG_FUKIDASHI_COLOR, so the two arrays must stay the same length.
        /// </summary>
        public static readonly string[] DEBUG_FUKIDASHI_TEXT = new string[] { "好きな季節", "たのしみ", "よく使ったよ" };
        /// <summary>
        /// Packed colors built with AppData.Color from red, green, blue and alpha, plus
        /// AppData.ColorBlack.
        /// </summary>
        public static readonly int[] DEBUG_FUKIDASHI_COLOR = new int[] { Color(0, 78, 255, 255), AppData.ColorBlack, Color(39, 81, 129, 255), };
        /// <summary>
        /// Same ceiling division for the three sample texts: (3 + 14) / 15 = 1 page.
        /// </summary>
        static readonly int FUKIDASHI2_PAGE_MAX = (DEBUG_FUKIDASHI_TEXT.Length + (PAGE_ITEM_MAX - 1)) / PAGE_ITEM_MAX;

        /// <summary>
        /// Builds the list rows fresh on every call, so the value column always reflects the
        /// current indices and game state. Each row is a label plus a value string: arrow-wrapped
        /// values mark rows changed with left and right, and ○ or × shows a flag. Row position is
        /// what ties a label to its handler in Update and to the preview checks for rows 77 and 78
        /// in Draw, so inserting a row shifts all of these.
        /// </summary>
        string[][][] GetText()
        {
            // The value strings index mapList_, characters_, chipModels_, carModels_ and
            // routeData_ with the form's indices, so those indices must stay within their arrays.
            // A null chipModels_ entry shows the text null instead of a name. The year and month
            // rows add 1 to the stored values, so stored month 0 shows as 1.
            return new string[][][]
            {
                new string[][]
                {
                    new string[] { "吹き出し画像", "" },
                    new string[] { "吹き出し文章", "" },
                    new string[] { "プラットフォーム", "← " + PLATFORM_NAMES[platform_] + " →" },
                    new string[] { "Lv最大 チップ", "" },
                    new string[] { "Lv最大 キャラ", "" },
                    new string[] { "Lv最大 人口(ﾏｯﾌﾟﾚﾍﾞﾙ)", "" },
                    new string[] { "Lv最大 研究員", "" },
                    new string[] { "全発見 キャラ", "" },
                    new string[] { "全発見 研究員", "" },
                    new string[] { "全発見 チップ", "" },
                    new string[] { "全発見 車両", "" },
                    new string[] { "全発見 アイテム", "" },
                    new string[] { "全発見 研究", "" },
                    new string[] { "全発見 マップ", "" },
                    new string[] { "お金", "← " + Comma(apdat_.GetMoney()) + " →" },
                    new string[] { "コイン", "← " + (apdat_.sysSave_.ints[16]) + " →" },
                    new string[] { "ポイント", "← " + (apdat_.GetPoint()) + " →" },
                    new string[] { "人口", "← " + (apdat_.save_.ints[18]) + " →" },
                    new string[] { "ﾀｳﾝﾚﾍﾞﾙ", "← " + (apdat_.save_.ints[22]) + " →" },
                    new string[] { "年", "← " + (apdat_.GetYear() + 1) + " →" },
                    new string[] { "月", "← " + (apdat_.save_.ints[10] + 1) + " →" },
                    new string[] { "全メニュー解放", "" },
                    new string[] { "マップ選択", "" },
                    new string[] { "全未発見 特別キャラ", "" },
                    new string[] { "タウンレベルアップ", "" },
                    new string[] { "ｲﾍﾞﾝﾄ実行回数ﾘｾｯﾄ", "" },
                    new string[] { "フレームスキップ", "← " + (apdat_.frmGame_.skipFrame_ ? "○" : "×") + " →" },
                    new string[] { "ｲﾍﾞﾝﾄ", "← " + eventIndex_ + " / " + (apdat_.eventData_.Length - 1) + " →" },
                    new string[] { "ミッション条件値 1", "← " + (game.MissionManager.targetValueToOne_ ? "○" : "×") + " →" },
                    new string[] { "季節ｲﾍﾞﾝﾄ全て発見", "" },
                    new string[] { "季節ｲﾍﾞﾝﾄ人数最大", "← " + (apdat_.game_.seasonEventNumMax_ ? "○" : "×") + " →" },
                    new string[] { "季節ｲﾍﾞﾝﾄで特別ｷｬﾗ", "← " + (apdat_.game_.seasonEventSpecialChara_ ? "○" : "×") + " →" },
                    new string[] { "季節イベント", "" },
                    new string[] { "人全削除", "" },
                    new string[] { "ポップアップ追加", "" },
                    new string[] { "セーブ後ロード", "← " + (apdat_.loadAfterSave_ ? "○" : "×") + " →" },
                    new string[] { "ランクインボーナス", "← " + (rankingIndex_) + " →" },
                    new string[] { "ラッシュアワー", apdat_.game_.rush_ ? "○" : "×" },
                    new string[] { "キャライベント実行", "" },
                    new string[] { "消費コスト表示", apdat_.showHpCost_ ? "○" : "×" },
                    new string[] { "メニュー解放", "" },
                    new string[] { "賃料回収", "" },
                    new string[] { "利用料回収", "" },
                    new string[] { "ﾎﾟｲﾝﾄ回収", "" },
                    new string[] { "出入口レベルアップ", "" },
                    new string[] { "遠景レベルアップ", "" },
                    new string[] { "BGMテスト", "← " + SOUND_FILENAMES[0][bgmIndex_] + " →" },
                    new string[] { "SEテスト", "← " + SOUND_FILENAMES[1][seIndex_] + " →" },
                    new string[] { "キャラ確認", "決定で移動" },
                    new string[] { "ﾏｯﾌﾟ変更", "← " + apdat_.mapList_[mapIndex_].id_ + ":" + apdat_.mapList_[mapIndex_].name_ + " →" },
                    new string[] { "ﾀﾞｲｱﾛｸﾞ", "← " + (dialogIndex_) + " / " + (8 - 1) + " →" },
                    new string[] { "ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ", "← " + eventMsgIndex_ + " / " + (apdat_.eventMsgs_.Length - 1) + " →" },
                    new string[] { "会話", "← " + (talkIndex_) + " / " + (apdat_.talks_.Length - 1) + " →" },
                    new string[] { "ﾆｭｰｽ", "← " + (newsIndex_) + " / " + (apdat_.news_.Length - 1) + " →" },
                    new string[] { "遊び方", "" },
                    new string[] { "ﾏｯﾌﾟ選択ﾒﾆｭｰ", "← " + (mapSelectMenuIndex_) + " / " + (3 - 1) + " →" },
                    new string[] { "車両の編成選択", "" },
                    new string[] { "車両の編成", "" },
                    new string[] { "メール受信", "← " + mailIndex_ + " / " + (apdat_.mailData_.Length - 1) + " →" },
                    new string[] { "研究員ﾚﾍﾞﾙｱｯﾌﾟ", "" },
                    new string[] { "月間報告", "" },
                    new string[] { "街のﾚﾍﾞﾙｱｯﾌﾟ", "" },
                    new string[] { "時間帯色", apdat_.timezoneColorEnable_ ? "○" : "×" },
                    new string[] { "年間報告", "" },
                    new string[] { "全国ランキング", "" },
                    new string[] { "ﾗﾝｷﾝｸﾞﾎﾞｰﾅｽﾀﾞｲｱﾛｸﾞ", "" },
                    new string[] { "人発見", "← " + apdat_.characters_[charaIndex_].name_ + " " + charaIndex_ + " / " + (apdat_.characters_.Length - 1) + " →" },
                    new string[] { "施設発見", "← " + (apdat_.chipModels_[chipModelIndex_] == null ? "null" : apdat_.chipModels_[chipModelIndex_].name_) + " " + chipModelIndex_ + " / " + (apdat_.chipModels_.Length - 1) + " →" },
                    new string[] { "電車発見", "← " + (apdat_.carModels_[carModelIndex_].name_) + " " + carModelIndex_ + " / " + (apdat_.carModels_.Length - 1) + " →" },
                    new string[] { "路線発見", "← " + (apdat_.routeData_[routeIndex_].name_) + " " + routeIndex_ + " / " + (apdat_.routeData_.Length - 1) + " →" },
                    new string[] { "研究時間進める", "← " + researchProgressTime_ + "時間 →" },
                    new string[] { "AdMob", GameDefines.ADMOB_ENABLE ? "○" : "×" },
                    new string[] { "デバッグ表示", cfg.MyConfig.DEBUG_GAME_FORM ? "○" : "×" },
                    new string[] { "人捕捉", "← " + (apdat_.frmGame_.catchHumanEnable_ ? "○" : "×") + " →" },
                    new string[] { "ｲﾒｰｼﾞｱﾄﾗｽ", "" },
                    new string[] { "深度倍率", "← " + apdat_.depthRate_ + "% →" },
                    new string[] { "全メール受信", "" },
                    new string[] { "ﾒｰﾙﾎﾟｯﾌﾟｱｯﾌﾟ", "← " + mailPopupIndex_ + " / " + (apdat_.mailData_.Length - 1) + " →" },
                    new string[] { "チュートリアル", "← " + tutorialIndex_ + " / " + (apdat_.tutorialData_.Length - 1) + " →" },

                    new string[] { "周辺開発完了ﾒｰﾙ受信", "" },
                    new string[] { "研究発見ポップアップ", "" },
                    new string[] { "広告終了", "" },
                },
            };
                
        }

        public DebugForm() : base(10) { }

        /// <summary>
        /// Starts on the list and picks platform_ from the current Config.APPLI_TYPE, so the
        /// platform row opens on the active value. Labels the soft keys with softLabels_ entries 0
        /// and 3; Update watches soft key 3 to leave each screen.
        /// </summary>
        public override bool Init()
        {
            base.Init();

            state_ = STATE_MAIN;

            platform_ = Config.APPLI_TYPE == 2 ? PLATFORM_ANDROID : PLATFORM_IOS;

            SetSoftLabel(softLabels_[/*SOFT_KEY_BACK*/0], softLabels_[/*SOFT_KEY_SELECT*/3], null, null);

            return true;
        }

        /// <summary>
        /// Runs one frame: the base update, then the handler for the current screen, then the frame
        /// counters. Handlers that open or close forms return the Push or Pop result at once, which
        /// skips cursor movement and the counter step for that frame.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if (state_ == STATE_MAIN)
            {
                // its numbers the rows as the chain compares select_ with its++. Each test
                // compares first and then increments, so the n-th test matches row n. The chain
                // stops at the first match, so at most one row's handler runs per frame.
                int its = 0;

                if (select_ == its++)
                {
                    if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                    {
                        // The page is reset before entering, so the gallery opens on its first
                        // page; ChangeState also clears select_.
                        fukidashiPage_ = 0;
                        ChangeState(STATE_FUKIDASHI);
                    }
                }
                else
                {
                    if (select_ == its++)
                    {
                        if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                        {
                            fukidashiPage_ = 0;
                            ChangeState(STATE_FUKIDASHI2);
                        }
                    }
                    else
                    {
                        if (select_ == its++)
                        {
                            // Left and right flip platform_ between 0 and 1. Adding 2 before the
                            // modulo keeps the result non-negative: (0 − 1 + 2) % 2 = 1.
                            if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) platform_ = (platform_ + 1) % 2;
                            else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) platform_ = (platform_ - 1 + 2) % 2;

                            // Runs every frame this row is highlighted, even without a key press,
                            // so Config.APPLI_TYPE becomes 2 or 3 as soon as the cursor reaches
                            // the row.
                            Config.APPLI_TYPE = PLATFORMS[platform_];
                        }
                        else
                        {
                            if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Raises every non-null chip model to its own levelMax_.
                                    foreach (var i in apdat_.chipModels_)
                                    {
                                        if (i == null) continue;
                                        i.level_ = i.levelMax_;
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Sets level 99 on every character except those with type_ 2.
                                    // The handler two rows below raises those to their skill's
                                    // levelMax_ instead.
                                    foreach (var i in apdat_.characters_)
                                    {
                                        if (i.type_ == 2) continue;
                                        i.level_ = 99;
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Takes the last popEventData_ entry and reads its population_
                                    // at the current map's id, so population_ needs an element for
                                    // that id. Save slot 18 gets that value and slot 22 is set to
                                    // 99; these are the same slots the population and town-level
                                    // rows adjust.
                                    int n = apdat_.popEventData_.Length - 1;
                                    PopEventData i = apdat_.popEventData_[n];
                                    int id = apdat_.map_.GetMapData().id_;

                                    apdat_.save_.ints[18] = i.population_[id];
                                    apdat_.save_.ints[22] = 99;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    foreach (var i in apdat_.characters_)
                                    {
                                        // Characters with type_ 2 take their skill's levelMax_; a
                                        // null skill leaves the level unchanged.
                                        if (i.type_ == 2)
                                        {
                                            var s = i.GetSkill();
                                            if (s != null)
                                            {
                                                i.level_ = s.levelMax_;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Puts every non-null character in state_ 1. The handler at
                                    // menu row 23 sets state_ back to 0, but only on generation 3
                                    // characters.
                                    foreach (var i in apdat_.characters_)
                                    {
                                        if (i == null) continue;
                                        i.state_ = 1;
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    foreach (var i in apdat_.characters_)
                                    {
                                        // Calls FindResearcher only on characters whose
                                        // researcherCharaId_ is not -1.
                                        if (i.researcherCharaId_ != -1)
                                        {
                                            i.FindResearcher();
                                        }
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Each non-null chip model gets 99 build stock and is switched
                                    // to state 1.
                                    foreach (var i in apdat_.chipModels_)
                                    {
                                        if (i == null) continue;
                                        i.AddBuildStock(99);
                                        i.ChangeState(1);
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Each non-null car model gets state_ 1 and 99 stock.
                                    foreach (var i in apdat_.carModels_)
                                    {
                                        if (i == null) continue;
                                        i.state_ = 1;
                                        i.AddStock(99);
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Each item gets 99 stock. The research, map and season-event
                                    // rows instead call ChangeState(1) on every entry.
                                    foreach (var i in apdat_.itemData_)
                                    {
                                        i.AddStock(99);
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    foreach (var i in apdat_.researchData_)
                                    {
                                        i.ChangeState(1);
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    foreach (var i in apdat_.mapList_) i.ChangeState(1);
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Each key repeat adds or subtracts 10000 through AddMoney and
                                // SubMoney, so any limits are those methods' own.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.AddMoney(10000, false);
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.SubMoney(10000, false);
                            }
                            else if (select_ == its++)
                            {
                                // Coins in sysSave_.ints[16] move by 10 and wrap within 0..9998.
                                // For example, 9995 + 10 gives 10005 % 9999 = 6, and 5 − 10 gives
                                // (5 − 10 + 9999) % 9999 = 9994.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.sysSave_.ints[16] = (apdat_.sysSave_.ints[16] + 10) % 9999;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.sysSave_.ints[16] = (apdat_.sysSave_.ints[16] - 10 + 9999) % 9999;
                            }
                            else if (select_ == its++)
                            {
                                // Points move by 10 per repeat through AddPoint and SubPoint.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.AddPoint(10, false);
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.SubPoint(10);
                            }
                            else if (select_ == its++)
                            {
                                // Population in save slot 18 rises by 1000 per repeat and never
                                // drops below 0 on the way down: 600 − 1000 clamps to 0.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.save_.ints[18] += 1000;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.save_.ints[18] = Math.Max(0, apdat_.save_.ints[18] - 1000);
                            }
                            else if (select_ == its++)
                            {
                                // Town level in save slot 22 has no upper bound here but stops at
                                // 1 going down.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.save_.ints[22]++;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.save_.ints[22] = Math.Max(apdat_.save_.ints[22] - 1, 1);
                            }
                            else if (select_ == its++)
                            {
                                // The year moves one step per repeat through AddYear and SubYear;
                                // GetText shows GetYear() + 1.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.AddYear(1);
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.SubYear(1);
                            }
                            else if (select_ == its++)
                            {
                                // change records whether the month actually moved, so the season
                                // and map chips are refreshed only then.
                                bool change = false;
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    // The month is stored 0-based in slot 10 and wraps from 11 to
                                    // 0 on right and from 0 to 11 on left.
                                    apdat_.save_.ints[10] = (apdat_.save_.ints[10] + 1) % 12;
                                    change = true;
                                }
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    apdat_.save_.ints[10] = (apdat_.save_.ints[10] - 1 + 12) % 12;
                                    change = true;
                                }
                                if (change)
                                {
                                    // GetSeason receives the 1-based month, so a stored 2 is
                                    // passed as 3. Its result goes to slot 9 and then to
                                    // ChangeMapChipResource.
                                    var cm = apdat_.save_.ints[10] + 1;
                                    apdat_.save_.ints[9] = apdat_.GetSeason(cm);
                                    apdat_.ChangeMapChipResource(apdat_.save_.ints[9]);
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Calls OpenMenu for ids 0 through 25, a fixed count of 26.
                                    for (int i = 0; i < 26; i++) apdat_.OpenMenu(i, true);
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Closes this form before pushing the map selector, so the
                                    // selector replaces it. The Push result becomes this frame's
                                    // return value.
                                    Pop();
                                    return Push(SubForm.CreateMapSelect(true, false));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Resets state_ to 0 only on non-null characters whose
                                    // generation_ is 3.
                                    foreach (var i in apdat_.characters_)
                                    {
                                        if (i == null) continue;
                                        if (i.generation_ != 3) continue;
                                        i.state_ = 0;
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // The Pop result is not returned here, so after LevelTownUp
                                    // the frame continues into the cursor handling below.
                                    Pop();
                                    apdat_.LevelTownUp();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Clears execNum_ on every non-null event.
                                    foreach (var i in apdat_.eventData_)
                                    {
                                        if (i == null) continue;
                                        i.execNum_ = 0;
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Decide, right or left each toggle the flag. Other ○/× rows
                                // accept different keys: rush and load-after-save react only to
                                // left or right, and the timezone row only to decide.
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    apdat_.frmGame_.skipFrame_ = !apdat_.frmGame_.skipFrame_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Cycles eventIndex_ through apdat_.eventData_, stepping again
                                // past null slots so the index always lands on an existing entry.
                                // This needs at least one non-null entry. Decide runs the chosen
                                // event through ExecEvent.
                                int length = apdat_.eventData_.Length;
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    eventIndex_ = (eventIndex_ + 1) % length;
                                    while (apdat_.eventData_[eventIndex_] == null) eventIndex_ = (eventIndex_ + 1) % length;
                                }
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    eventIndex_ = (eventIndex_ - 1 + length) % length;
                                    while (apdat_.eventData_[eventIndex_] == null) eventIndex_ = (eventIndex_ - 1 + length) % length;
                                }
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.ExecEvent(eventIndex_);
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    // targetValueToOne_ is a static on MissionManager, so the
                                    // change applies to every reader, not only this form.
                                    game.MissionManager.targetValueToOne_ = !game.MissionManager.targetValueToOne_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                //イベント全て発見
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    foreach (var i in apdat_.seasonEventData_)
                                    {
                                        i.ChangeState(1);
                                    }
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    apdat_.game_.seasonEventNumMax_ = !apdat_.game_.seasonEventNumMax_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    apdat_.game_.seasonEventSpecialChara_ = !apdat_.game_.seasonEventSpecialChara_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Pushes SubForm 58 and returns that result.
                                    return Push(new SubForm(58));
                                }
                            }
                            else if (select_ == its++)
                            {
                                //人、全削除
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Empties the current map's allHumans_ list through
                                    // RemoveAllElements.
                                    apdat_.map_.allHumans_.RemoveAllElements();
                                }
                            }
                            else if (select_ == its++)
                            {
                                //ポップアップ追加
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Creates a test popup of type Assist with argument 0 and a
                                    // one-character text.
                                    game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 0, "あ");
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Left and right each flip loadAfterSave_; decide does nothing on
                                // this row.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
                                }
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                //ランクインボーナス
                                int rankingDataLength = apdat_.rankingData_.Length;
                                // rankingIndex_ wraps within rankingData_. The decide check below
                                // is a separate if, so a move and an open can happen in the same
                                // frame.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) rankingIndex_ = (rankingIndex_ + 1) % rankingDataLength;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) rankingIndex_ = (rankingIndex_ - 1 + rankingDataLength) % rankingDataLength;
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // The rank passed is 100 − rankingIndex_: index 0 opens the
                                    // bonus for rank 100 and index 3 for rank 97, each with that
                                    // index's rankingData_ entry.
                                    return Push(SubForm.CreateRankingBonus(100 - rankingIndex_, apdat_.rankingData_[rankingIndex_]));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    // Only left or right flips rush_.
                                    apdat_.game_.rush_ = !apdat_.game_.rush_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Runs each level listed in CharaEventData.EVENT_LEVELS with
                                    // the fixed arguments 0 and 11, then closes this form.
                                    for (int id = 0; id < data.CharaEventData.EVENT_LEVELS.Length; id++)
                                    {
                                        data.CharaEventData.ExecEvent(data.CharaEventData.EVENT_LEVELS[id], 0, 11);
                                    }
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    // Decide, left or right each flip showHpCost_.
                                    apdat_.showHpCost_ = !apdat_.showHpCost_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Like the collection and level-up rows after it, this
                                    // performs one game action and then returns Pop, so the debug
                                    // menu closes.
                                    apdat_.ExecEvent(7);
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.CollectRent();
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // CollectReward gets 1 here and 2 on the next row, with the
                                    // same false flag in both.
                                    apdat_.CollectReward(1, false);
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.CollectReward(2, false);
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Uses apdat_.maps_[0] rather than the current map_, which the
                                    // background row below uses.
                                    Map map = apdat_.maps_[0];
                                    map.LevelEntranceUp();
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.map_.LevelBackgroundUp();
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                // bgmIndex_ wraps within SOUND_FILENAMES[0], but the track played
                                // comes from AppData.BGM at the same index, so BGM needs at least
                                // as many entries. Decide stops all sound effects before starting
                                // the track.
                                int soundLength = SOUND_FILENAMES[0].Length;

                                if (canvas_.CheckKeyRepeat(1 << 18)) bgmIndex_ = (bgmIndex_ + 1) % soundLength; // Right
                                else if (canvas_.CheckKeyRepeat(1 << 16)) bgmIndex_ = (bgmIndex_ - 1 + soundLength) % soundLength; // Left
                                else if (canvas_.CheckKeyPulse(1 << 20)) // Decide
                                {
                                    apdat_.StopAllSe();
                                    apdat_.PlayBgm(AppData.BGM[bgmIndex_]);
                                }
                            }
                            else if (select_ == its++)
                            {
                                // seIndex_ follows the same scheme with SOUND_FILENAMES[1] and
                                // AppData.SE. Before playing, the BGM at the current bgmIndex_ and
                                // all effects are stopped, leaving only the chosen effect.
                                int soundLength = SOUND_FILENAMES[1].Length;

                                if (canvas_.CheckKeyRepeat(1 << 18)) seIndex_ = (seIndex_ + 1) % soundLength; // Right
                                else if (canvas_.CheckKeyRepeat(1 << 16)) seIndex_ = (seIndex_ - 1 + soundLength) % soundLength; // Left
                                else if (canvas_.CheckKeyPulse(1 << 20)) // Decide
                                {
                                    apdat_.StopBgm(AppData.BGM[bgmIndex_]);
                                    apdat_.StopAllSe();
                                    apdat_.PlaySe(AppData.SE[seIndex_]);
                                }
                            }
                            else if (select_ == its++) // キャラ確認
                            {
                                if (canvas_.CheckKeyPulse(1 << 20)) // Decide
                                {
                                    // Switches screen directly rather than through ChangeState, so
                                    // select_ stays on this row and the cursor returns here on
                                    // exit.
                                    state_ = STATE_CHARA;
                                }
                            }
                            else if (select_ == its++)
                            {
                                // mapIndex_ wraps over mapList_ in both directions.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) mapIndex_ = (mapIndex_ + 1) % apdat_.mapList_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) mapIndex_ = (mapIndex_ - 1 + apdat_.mapList_.Length) % apdat_.mapList_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // If NewGame fails, a message form is pushed and this form
                                    // stays open. On success, the game form is re-initialised with
                                    // Init before this form closes.
                                    if (!apdat_.NewGame(mapIndex_, false)) return Push("ゲームの開始に失敗しました");
                                    apdat_.frmGame_.Init();
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                // dialogIndex_ cycles through 0..7, the range GetText shows as /
                                // 7, and is passed as MakeDialog's first argument.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) dialogIndex_ = (dialogIndex_ + 1) % 8;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) dialogIndex_ = (dialogIndex_ - 1 + 8) % 8;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    return Push(SubForm.MakeDialog(dialogIndex_, "ダイアログメッセージ", "了解", 0, "メッセージ"));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) eventMsgIndex_ = (eventMsgIndex_ + 1) % apdat_.eventMsgs_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) eventMsgIndex_ = (eventMsgIndex_ - 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // token and args stay null except for four message indices
                                    // that need extra data. Index 4 gets two chip ids; index 6
                                    // gets the WANWAN_PARK id; index 14 gets a character id plus
                                    // that character's name as token; index 16 gets a character id
                                    // plus a tab-joined name and id as token.
                                    string token = null;
                                    int[] args = null;

                                    if (eventMsgIndex_ == 4)
                                    {
                                        int chip00Id = 0;
                                        int chip01Id = (int)AppChipModel.CHIP_MODEL.CAMPING_SITE;
                                        args = new int[] { chip00Id, chip01Id };
                                    }
                                    else if (eventMsgIndex_ == 6)
                                    {
                                        int id = (int)AppChipModel.CHIP_MODEL.WANWAN_PARK;
                                        args = new int[] { id };
                                        // Sets the chip model's level in the live game data, so
                                        // the change remains after the message closes.
                                        apdat_.chipModels_[id].level_ = 2;
                                    }
                                    else if (eventMsgIndex_ == 14)
                                    {
                                        int charaId = (int)AppCharacter.CHARACTERS.HYBRIDIST;
                                        args = new int[] { charaId };
                                        token = apdat_.characters_[charaId].name_;
                                    }
                                    else if (eventMsgIndex_ == 16)
                                    {
                                        args = new int[] { (int)AppCharacter.CHARACTERS.FREETER };
                                        token = "フリーター\t" + (int)AppCharacter.CHARACTERS.FREETER;
                                    }

                                    return Push(SubForm.MakeEvent(eventMsgIndex_, token, args, false));
                                }
                            }
                            else if (select_ == its++)
                            {
                                // The talk and news rows wrap their index over talks_ and news_
                                // and open the matching form with the null arguments passed as
                                // they are.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) talkIndex_ = (talkIndex_ + 1) % apdat_.talks_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) talkIndex_ = (talkIndex_ - 1 + apdat_.talks_.Length) % apdat_.talks_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    return Push(SubForm.MakeTalkForm(talkIndex_, null));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) newsIndex_ = (newsIndex_ + 1) % apdat_.news_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) newsIndex_ = (newsIndex_ - 1 + apdat_.news_.Length) % apdat_.news_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    return Push(SubForm.MakeNews(newsIndex_, null, null));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(1 << 20))
                                {
                                    // Pushes SubForm 5. Menu rows 56 and 64 do the same with 23
                                    // and 44.
                                    return Push(new SubForm(5));
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Three fixed entries: menu 0 gets one map id, and menus 1 and 2
                                // each get a map id followed by 1.
                                int mapSelectMenuNum = 3;

                                if (canvas_.CheckKeyRepeat(1 << 18)) mapSelectMenuIndex_ = (mapSelectMenuIndex_ + 1) % mapSelectMenuNum;
                                else if (canvas_.CheckKeyRepeat(1 << 16)) mapSelectMenuIndex_ = (mapSelectMenuIndex_ - 1 + mapSelectMenuNum) % mapSelectMenuNum;
                                else if (canvas_.CheckKeyPulse(1 << 20))
                                {
                                    if (mapSelectMenuIndex_ == 0) return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[] { (int)Map.ID.BIG_CITY_0 }, true, false));
                                    else if (mapSelectMenuIndex_ == 1) return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[] { (int)Map.ID.BIG_CITY_1, 1 }, true, false));
                                    else if (mapSelectMenuIndex_ == 2) return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[] { (int)Map.ID.MID_CITY_0, 1 }, true, false));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(1 << 20))
                                {
                                    return Push(new SubForm(23));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(1 << 20))
                                {
                                    // Opens the train-set form with argument 0.
                                    return Push(SubForm.CreateTrainSet(0));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) mailIndex_ = (mailIndex_ + 1) % apdat_.mailData_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) mailIndex_ = (mailIndex_ - 1 + apdat_.mailData_.Length) % apdat_.mailData_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Creates a Mail popup from the chosen entry's chara_ and
                                    // popup_, passing the entry itself as the last argument, then
                                    // closes this form.
                                    var data = apdat_.mailData_[mailIndex_];
                                    game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Mail, data.chara_, data.popup_, false, "", data);
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Shows the level-up form for a newly built Researcher(4), not
                                    // one from the save.
                                    return Push(SubForm.CreateResearcherLevelUp(new Researcher(4)));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Starts the monthly report on the game form with argument 0,
                                    // then closes this form.
                                    apdat_.frmGame_.StartMonthlyReport(0);

                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Opens the map level-up form with all three arguments 0.
                                    return Push(SubForm.CreateMapLevelUp(0, 0, 0));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Only decide flips timezoneColorEnable_.
                                    apdat_.timezoneColorEnable_ = !apdat_.timezoneColorEnable_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Seven identical 9999999 values fill every field passed to
                                    // the yearly report form.
                                    return Push(SubForm.CreateYearlyReport(new int[] { 9999999, 9999999, 9999999, 9999999, 9999999, 9999999, 9999999 }));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    return Push(new SubForm(44));
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Pushes three dialogs in this order and returns true rather
                                    // than a Push result. The texts carry placeholders such as <0>
                                    // and <1>; the third passes one tab-joined argument holding
                                    // both the number 2 and Comma(100000L).
                                    Push(SubForm.MakeDialog(6, "年間ﾗﾝｷﾝｸﾞ上位ﾎﾞｰﾅｽ\tｱｲﾃﾑ「<0>」ゲット!", "了解", 0, "確認", (object)"エヌゲージ"));
                                    Push(SubForm.MakeDialog(6, "年間ﾗﾝｷﾝｸﾞ新記録ﾎﾞｰﾅｽ\t人口が<0>人増えた!", "了解", 0, "確認", (object)"100"));
                                    Push(SubForm.MakeDialog(6, "助成金(残り<0>年)\t<1>円手に入れた!", "了解", 0, "確認", (object)("2" + "\t" + Comma(100000L))));
                                    return true;
                                }
                            }
                            else if (select_ == its++) //  キャラ
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) charaIndex_ = (charaIndex_ + 1) % apdat_.characters_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) charaIndex_ = (charaIndex_ - 1 + apdat_.characters_.Length) % apdat_.characters_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Runs event 1 with the pair 27 and the character index. The
                                    // facility, car and route rows below call ExecuteScript
                                    // instead, with 29, 28 and 18 followed by their index.
                                    apdat_.ExecEvent(1, new int[] { 27, charaIndex_ });
                                }
                            }
                            else if (select_ == its++) //  施設
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) chipModelIndex_ = (chipModelIndex_ + 1) % apdat_.chipModels_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) chipModelIndex_ = (chipModelIndex_ - 1 + apdat_.chipModels_.Length) % apdat_.chipModels_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.ExecuteScript(new int[] { 29, chipModelIndex_ });
                                }
                            }
                            else if (select_ == its++) //  車両
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) carModelIndex_ = (carModelIndex_ + 1) % apdat_.carModels_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) carModelIndex_ = (carModelIndex_ - 1 + apdat_.carModels_.Length) % apdat_.carModels_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.ExecuteScript(new int[] { 28, carModelIndex_ });
                                }
                            }
                            else if (select_ == its++) //  路線
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) routeIndex_ = (routeIndex_ + 1) % apdat_.routeData_.Length;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) routeIndex_ = (routeIndex_ - 1 + apdat_.routeData_.Length) % apdat_.routeData_.Length;
                                else if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    apdat_.ExecuteScript(new int[] { 18, routeIndex_ });
                                }
                            }
                            else if (select_ == its++) // 研究進める
                            {
                                // Values wrap from 998 to 0 and from 0 to 998. Decide is a
                                // separate if, so the time can change and be applied in the same
                                // frame.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) researchProgressTime_ = (researchProgressTime_ + 1) % 999;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) researchProgressTime_ = (researchProgressTime_ - 1 + 999) % 999;
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    game.ResearchManager.GetInstance().ProgressAllResearches(researchProgressTime_);
                                }
                            }
                            else if (select_ == its++) // AdMob
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    // Left or right flips the static GameDefines.ADMOB_ENABLE;
                                    // decide has no effect on this row.
                                    GameDefines.ADMOB_ENABLE = !GameDefines.ADMOB_ENABLE;
                                }
                            }
                            else if (select_ == its++) // Debug表示
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    cfg.MyConfig.DEBUG_GAME_FORM = !cfg.MyConfig.DEBUG_GAME_FORM;
                                    // Recomputes the map's view range immediately after the flag
                                    // changes.
                                    apdat_.map_.UpdateViewRange();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16) || canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    // Decide, left or right each flip catchHumanEnable_ on the
                                    // game form.
                                    apdat_.frmGame_.catchHumanEnable_ = !apdat_.frmGame_.catchHumanEnable_;
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Tested with CheckKeyRepeat, while most decide checks use
                                // CheckKeyPulse. The switch keeps select_, so the cursor is still
                                // on this row when the atlas screen exits.
                                if (canvas_.CheckKeyRepeat(1 << 20)) // Decide
                                {
                                    state_ = STATE_ATLAS;
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Depth rate moves in steps of 10 and wraps within 0..9999. For
                                // example, 9995 + 10 gives 10005 % 10000 = 5, and 5 − 10 gives
                                // 9995.
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) apdat_.depthRate_ = (apdat_.depthRate_ + 10) % 10000;
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) apdat_.depthRate_ = (apdat_.depthRate_ - 10 + 10000) % 10000;
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Adds one mail per mailData_ entry. A chara_ of -1 becomes
                                    // character 117; type_ 1 entries get research id 0 and all
                                    // others get -1; the text is a fixed filler string.
                                    foreach (var i in apdat_.mailData_)
                                    {
                                        int charaId = i.chara_;
                                        if (charaId == -1) charaId = 117;
                                        int researchId = -1;
                                        if (i.type_ == 1) researchId = 0;
                                        game.MailManager.AddMail(i.id_, charaId, researchId, "WWWWWWWWWW");
                                    }
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Only moves mailPopupIndex_. Draw shows the preview while this
                                // row, index 77, is highlighted.
                                int mailDataLength = apdat_.mailData_.Length;

                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    mailPopupIndex_ = (mailPopupIndex_ + 1) % mailDataLength;
                                }
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    mailPopupIndex_ = (mailPopupIndex_ - 1 + mailDataLength) % mailDataLength;
                                }
                            }
                            else if (select_ == its++)
                            {
                                // Only moves tutorialIndex_. Draw shows the tutorial while this
                                // row, index 78, is highlighted.
                                int tutorialDataLength = apdat_.tutorialData_.Length;
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18))
                                {
                                    tutorialIndex_ = (tutorialIndex_ + 1) % tutorialDataLength;
                                }
                                else if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16))
                                {
                                    tutorialIndex_ = (tutorialIndex_ - 1 + tutorialDataLength) % tutorialDataLength;
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Both queries are deferred LINQ, so researchList is evaluated
                                    // again for each mail. Reverse yields the type_ 2 research
                                    // entries last to first. One mail is added per pair, so m
                                    // matching mails and r research entries give m × r mails, each
                                    // with character 117 and the research's first result text.
                                    var mailList = apdat_.mailData_.Where(m => m.id_.IsAny(16, 21));
                                    var researchList = apdat_.researchData_.Where(r => r.type_ == 2).Reverse();

                                    foreach (var mi in mailList)
                                    {
                                        foreach (var ri in researchList)
                                        {
                                            int charaId = 117;
                                            game.MailManager.AddMail(mi.id_, charaId, ri.id_, ri.results_[0]);
                                        }
                                    }
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Creates a NewFindResearch popup with 99 as its last
                                    // argument, then closes this form.
                                    game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.NewFindResearch, 0, "", false, "", 99);
                                    return Pop();
                                }
                            }
                            else if (select_ == its++)
                            {
                                if (canvas_.CheckKeyPulse(/*PAD_BUTTON_DECIDE*/1 << 20))
                                {
                                    // Stores the negated AD_TIME_MILLIS in system save slot
                                    // lngs[6], then closes this form.
                                    apdat_.sysSave_.lngs[6] = -AppData.AD_TIME_MILLIS;
                                    return Pop();
                                }
                            }
                        }
                    }
                }

                // The row count comes from GetText, so navigation always matches the drawn table.
                // With 82 rows and ITEM_MENU_MAX 12, the scroll offset runs 0..70, which is
                // itemCount − ITEM_MENU_MAX + 1 = 71 values.
                int itemCount = GetText()[STATE_MAIN].Length;

                // Moving up from row 0 wraps to the last row and jumps the window to its end: 82 −
                // 12 = 70. Otherwise, when select_ moves above the window, the offset drops by
                // one, and the modulo keeps it in 0..70.
                if (canvas_.CheckKeyRepeat(1 << 17)) // Up
                {
                    select_--;
                    if (select_ < 0) select_ = itemCount - 1;
                    if (select_ < scrollValue_) scrollValue_ = (scrollValue_ - 1 + itemCount - ITEM_MENU_MAX + 1) % (itemCount - ITEM_MENU_MAX + 1);
                    else if (select_ == itemCount - 1) scrollValue_ = itemCount - ITEM_MENU_MAX;
                }
                else if (canvas_.CheckKeyRepeat(1 << 19)) // Down
                {
                    // Moving down past the window's last row scrolls by one: with scrollValue_ 0,
                    // moving from row 11 to 12 gives 12 > 11, so the offset becomes 1. Wrapping
                    // from the last row to 0 resets the offset to 0.
                    select_++;
                    if (select_ > itemCount - 1) select_ = 0;
                    if (select_ > scrollValue_ + ITEM_MENU_MAX - 1) scrollValue_ = (scrollValue_ + 1) % (itemCount - ITEM_MENU_MAX + 1);
                    else if (select_ == 0) scrollValue_ = 0;
                }

                // In the list, soft key 3 closes the debug form; in the other screens the same key
                // returns to STATE_MAIN instead.
                if (apdat_.IsPushSoftLabel(/*SOFT_KEY_SELECT*/3))
                {
                    return formMan_.Pop();
                }
            }
            else if (state_ == STATE_CHARA)
            {
                // Taking the modulo by int.MaxValue returns to 0 before the addition can overflow:
                // int.MaxValue − 1 plus 1 gives int.MaxValue, which becomes 0.
                sebFrame_ = (sebFrame_ + 1) % int.MaxValue;

                int length = apdat_.characters_.Length;

                // Changing the character also resets sebFrame_, so its animation restarts.
                if (canvas_.CheckKeyRepeat(1 << 18)) // Right
                {
                    characterIndex_ = (characterIndex_ + 1) % length;
                    sebFrame_ = 0;
                }
                else if (canvas_.CheckKeyRepeat(1 << 16)) // Left
                {
                    characterIndex_ = (characterIndex_ - 1 + length) % length;
                    sebFrame_ = 0;
                }

                if (apdat_.IsPushSoftLabel(/*SOFT_KEY_SELECT*/3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if (state_ == STATE_ATLAS)
            {
                ImageAtlasManager aMan = ImageAtlasManager.GetInstance();
                // Skipped when no atlas exists, which keeps the modulo off a zero count. Left and
                // right are separate ifs, so pressing both in one frame cancels out. The extra +
                // count on the right step leaves the result unchanged.
                if (aMan.GetAtlasCount() > 0)
                {
                    if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_LEFT*/1 << 16)) atlasIndex_ = (atlasIndex_ - 1 + aMan.GetAtlasCount()) % aMan.GetAtlasCount();
                    if (canvas_.CheckKeyRepeat(/*PAD_BUTTON_RIGHT*/1 << 18)) atlasIndex_ = (atlasIndex_ + 1 + aMan.GetAtlasCount()) % aMan.GetAtlasCount();
                }

                if (apdat_.IsPushSoftLabel(/*SOFT_KEY_SELECT*/3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if (state_ == STATE_FUKIDASHI)
            {
                // Wraps the page with FUKIDASHI_PAGE_MAX; with a single page, both directions stay
                // on 0.
                if (canvas_.CheckKeyRepeat(1 << 18)) fukidashiPage_ = (fukidashiPage_ + 1) % FUKIDASHI_PAGE_MAX; //Right
                else if (canvas_.CheckKeyRepeat(1 << 16)) fukidashiPage_ = (fukidashiPage_ - 1 + FUKIDASHI_PAGE_MAX) % FUKIDASHI_PAGE_MAX; //Left

                if (apdat_.IsPushSoftLabel(/*SOFT_KEY_SELECT*/3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if (state_ == STATE_FUKIDASHI2)
            {
                // Same paging for the sample gallery; FUKIDASHI2_PAGE_MAX is 1 for three samples,
                // so the page stays 0.
                if (canvas_.CheckKeyRepeat(1 << 18)) fukidashiPage_ = (fukidashiPage_ + 1) % FUKIDASHI2_PAGE_MAX; //Right
                else if (canvas_.CheckKeyRepeat(1 << 16)) fukidashiPage_ = (fukidashiPage_ - 1 + FUKIDASHI2_PAGE_MAX) % FUKIDASHI2_PAGE_MAX; //Left

                if (apdat_.IsPushSoftLabel(/*SOFT_KEY_SELECT*/3))
                {
                    state_ = STATE_MAIN;
                }
            }
            // frame2_ steps once each time frame_ reaches a multiple of 10, so frames 10, 20 and
            // 30 bring it to 1, 2 and 3.
            frame_ = (frame_ + 1) % int.MaxValue;
            frame2_ = (frame2_ + (frame_ % 10 == 0 ? 1 : 0)) % int.MaxValue;

            return true;
        }

        /// <summary>
        /// Clears the whole view to black, then draws the current screen. In the list, each visible
        /// row registers a touch area, and the arrow pad and decide button register touches whose
        /// values match the key shifts Update tests.
        /// </summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);

            // Built once per Draw call; only texts[STATE_MAIN] is read, inside the list branch.
            var texts = GetText();

            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

            if (state_ == STATE_MAIN)
            {
                g.PushFont(/*mini_font_index*/10);

                g.SetColor(DEF_COLOR_WHITE);
                // Draws up to ITEM_MENU_MAX rows starting at scrollValue_, 14 pixels apart from y
                // 20, with labels at x 20 and values at x 130. At scrollValue_ 70 the rows shown
                // are 70 through 81.
                for (int i = 0; i < ITEM_MENU_MAX && i < texts[state_].Length; i++)
                {
                    int fieldNo = scrollValue_ + i;
                    if (fieldNo >= texts[state_].Length) break;
                    
                    g.DrawString(texts[state_][fieldNo][0], 20, 20 + i * 14);
                    g.DrawString(texts[state_][fieldNo][1], 130, 20 + i * 14);

                    // The arrow marks the selected row and moves up one pixel whenever frame2_ is
                    // odd.
                    if( select_ == fieldNo ) g.DrawString("⇒", 5, 20 + i * 14 + frame2_ % 2 * -1);
                    // The touch type combines 1 << 17 with the row number in its low bits.
                    // GetTouchValue and SetTouchValue mask those bits off, so this area resolves
                    // to select_.
                    surface.GameView.AddTouch(g, 12, 5, 20 + i * 14, 220, 11, (1 << 17) | (fieldNo), TouchOption.Create(16));
                }
                
                g.PopFont();

                // Rows 77 and 78 are the mail-popup and tutorial rows of GetText, so adding or
                // removing rows above them changes which rows show these previews.
                if (select_ == 77)
                {
                    int x = 5;
                    int y = view_.GetGameHeight() - 70;
                    var mailData = apdat_.mailData_[mailPopupIndex_];
                    int charaId = mailData.chara_;
                    // A mail with a negative chara_ is drawn with character 117, the same
                    // substitution the all-mail row makes.
                    if (charaId < 0) charaId = 117;
                    var character = apdat_.characters_[charaId];
                    apdat_.DrawFukidashi(g, mailData.popup_, ColorBlack, x, y, 215, 22, 203, 33, false, 30);
                    apdat_.DrawSebScale(g, x + 7, y + 2, apdat_.resGame_.seb[15], 0, 50);
                    // chara_ 0 uses DrawChara with fixed arguments. Other characters use their
                    // event image when imgId_ is not -1, or the generic human sprite otherwise.
                    if (mailData.chara_ == 0)
                    {
                        apdat_.DrawChara(g, x + 211, y + 40, 39, 0, 28, 100);
                    }
                    else if (character.imgId_ != -1)
                    {
                        apdat_.DrawEventChara(g, x + 211, y + 40, character, true);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, x + 211, y + 40, 2, 0, character, 100);
                    }
                }
                else if (select_ == 78)
                {
                    TutorialManager.Draw(g, apdat_.tutorialData_[tutorialIndex_], 15, view_.GetGameHeight() - 60);
                }

                // Touch strip on the right edge bound to 1 << 18, which the touch handlers route
                // to scrollValue_. It receives the row count and 12 visible rows.
                surface.GameView.AddTouch(g, 13, 232, 21, 5, 170, 1 << 18, TouchOption.Create(texts[state_].Length, 12, (1 << 17)).Flag(512));

                int y2 = view_.GetGameHeight() - 20;

                // Four arrow buttons use resCom_.seb[8] frames 3, 2, 0 and 1 with touch values 16,
                // 17, 19 and 18, the same shifts Update uses for left, up, down and right. Every
                // 10 frames each button moves one pixel outward in its own direction.
                surface.GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                surface.GameView.AddTouch(g, 38, 60, y2 - frame_ / 10 % 2 * 1, apdat_.resCom_.seb[8], 2, 17, TouchOption.Create().Margin(15, 15, 20, 20));
                surface.GameView.AddTouch(g, 38, 100, y2 + frame_ / 10 % 2 * 1, apdat_.resCom_.seb[8], 0, 19, TouchOption.Create().Margin(15, 15, 20, 20));
                surface.GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));

                // Draws the decide button after the arrows, in the bottom-right corner.
                DrawSelectButton(g);
            }
            else if (state_ == STATE_CHARA)
            {
                // Character viewer: a gray background with the id and name, then sprite rows at y
                // 70, 105, 140 and 175. Each row has two groups of four sprites, 25 pixels apart,
                // starting at x 20 and x 120.
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), ColorGray);
                var character = apdat_.characters_[characterIndex_];
                g.SetColor(ColorWhite);
                g.DrawString("ID ← " + character.id_ + " →", 15, 10);
                g.DrawString(character.name_, 15, 25);
                const int HUMAN_RATE = 100;
                int x = 20;
                int y = 70;
                int space = 25;

                for (int i = 0; i < 4; i++)
                {
                    // The fourth argument runs 0–3, 4–7, 8–11 and 16–19 across the first two rows,
                    // all animated with sebFrame_.
                    apdat_.DrawHuman(g, x + i * space, y, 0 + i, sebFrame_, character, HUMAN_RATE);
                }
                x = 120;
                for (int i = 0; i < 4; i++)
                {
                    apdat_.DrawHuman(g, x + i * space, y, 4 + i, sebFrame_, character, HUMAN_RATE);
                }
                y += 35;
                x = 20;
                for (int i = 0; i < 4; i++)
                {
                    apdat_.DrawHuman(g, x + i * space, y, 8 + i, sebFrame_, character, HUMAN_RATE);
                }
                x = 120;
                for (int i = 0; i < 4; i++)
                {
                    apdat_.DrawHuman(g, x + i * space, y, 16 + i, sebFrame_, character, HUMAN_RATE);
                }
                y += 35;
                x = 20;
                for (int i = 0; i < 4; i++)
                {
                    // Both groups in this row use 32–35 with an extra trailing 0; the left group
                    // is held at frame 0 and the right one animates.
                    apdat_.DrawHuman(g, x + i * space, y, 32 + i, 0, character, HUMAN_RATE, 0);
                }
                x = 120;
                for (int i = 0; i < 4; i++)
                {
                    apdat_.DrawHuman(g, x + i * space, y, 32 + i, sebFrame_, character, HUMAN_RATE, 0);
                }
                y += 35;
                x = 20;
                for (int i = 0; i < 4; i++)
                {
                    // The last row uses 24–27 on the left and 28–31 on the right.
                    apdat_.DrawHuman(g, x + i * space, y, 24 + i, sebFrame_, character, HUMAN_RATE);
                }
                x = 120;
                for (int i = 0; i < 4; i++)
                {
                    apdat_.DrawHuman(g, x + i * space, y, 28 + i, sebFrame_, character, HUMAN_RATE);
                }

                int y2 = view_.GetGameHeight() - 20;

                // Only the left and right arrows are registered, the only keys this screen handles
                // besides the soft key.
                surface.GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                surface.GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));
            }
            else if (state_ == STATE_ATLAS)
            {
                g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                // The header shows the 0-based atlasIndex_ against the total count, so the last
                // atlas reads count − 1.
                g.DrawString("アトラスID  << " + atlasIndex_ + "/" + ImageAtlasManager.GetInstance().GetAtlasCount() + " >>", 20, 10);

                // The atlas arrows register with (1 << 17) | select_, which the touch handlers
                // route to select_. frame_ / 5 makes them alternate every 5 frames.
                surface.GameView.AddTouch(g, 26, 90 - frame_ / 5 % 2, 15, apdat_.resCom_.seb[8], 0, (1 << 17) | select_, TouchOption.Create(4));
                surface.GameView.AddTouch(g, 27, 150 + frame_ / 5 % 2, 15, apdat_.resCom_.seb[8], 1, (1 << 17) | select_, TouchOption.Create(4).Margin(10, -30, 0, 0));

                ImageAtlasManager aMan = ImageAtlasManager.GetInstance();
                if (aMan.GetAtlasCount() > 0)
                {
                    ImageAtlas atlas = aMan.GetAtlas(atlasIndex_);
                    Image atlasImage = atlas.GetImage();

                    // Fits the atlas into a 240 × 240 box while keeping its aspect ratio. A 512 ×
                    // 256 image gives height 240 × 256 / 512 = 120 with width 240, a 256 × 512
                    // image gives width 120, and a square image stays 240 × 240. The box sits at x
                    // 0, 20 pixels above the bottom edge.
                    int width = 240;
                    int height = 240;
                    if (atlasImage.GetWidth() > atlasImage.GetHeight()) height = height * atlasImage.GetHeight() / atlasImage.GetWidth();
                    if (atlasImage.GetWidth() < atlasImage.GetHeight()) width = width * atlasImage.GetWidth() / atlasImage.GetHeight();
                    int x = 0;
                    int y = view_.GetGameHeight() - height - 20;

                    int pixel = 8;
                    int tile = 0;
                    // 8-pixel checkerboard behind the image, so transparent areas show up. tile
                    // starts from the row number and increases per tile, which alternates the
                    // shade in both directions.
                    for (int j = 0; j < height; j += pixel)
                    {
                        tile = j / pixel;
                        for (int i = 0; i < width; i += pixel)
                        {
                            int drawX = x + i;
                            int drawY = y + j;
                            if ((tile % 2) == 0) g.SetColor(255, 255, 255);
                            else g.SetColor(240, 240, 240);
                            g.FillRect(drawX, drawY, pixel, pixel);
                            ++tile;
                        }
                    }

                    // Draws the whole image scaled into the box over the checkerboard.
                    g.DrawScaledImage(atlasImage, x, y, width, height, 0, 0, atlasImage.GetWidth(), atlasImage.GetHeight());

                    int atlasPixelMax, atlasPixelNum;
                    int atlasPixelOther;
                    int spriteNum;
                    int spriteCount;
                    // GetAtlasInfo fills the usage figures shown in the bottom line.
                    atlas.GetAtlasInfo(out atlasPixelMax, out atlasPixelNum, out atlasPixelOther, out spriteNum, out spriteCount);

                    g.SetColor(255, 255, 255);
                    // Usage is atlasPixelNum as an integer percentage of atlasPixelMax, so 3000 of
                    // 4000 gives 75. When spriteCount is below spriteNum, the difference is
                    // appended after over.
                    g.DrawString("pixel[" + Format(atlasPixelNum * 100 / atlasPixelMax, 3) + "%]" + " images[" + spriteCount + "/" + spriteNum + "枚] " + ((spriteCount < spriteNum) ? " over[" + (spriteNum - spriteCount) + "枚]" : ""), 1, view_.GetGameHeight() - 1, (int)Anchor.BOTTOM_LEFT_2);
                }
            }
            else if (state_ == STATE_FUKIDASHI)
            {
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), AppData.ColorGray);

                g.SetColor(AppData.ColorWhite);
                // The page number is shown 1-based.
                g.DrawString((fukidashiPage_ + 1) + "/" + FUKIDASHI_PAGE_MAX, 15, 0);

                int column = PAGE_COLUMN_MAX;
                // Rows per column come from the view height minus the label band and 30 pixels,
                // divided by PAGE_ITEM_HEIGHT. A 320-pixel view gives (320 − 12 − 30) / 34 = 8.
                int row = (view_.GetGameHeight() - PAGE_LABEL_HEIGHT - 30) / PAGE_ITEM_HEIGHT;
                int textLength = AppData.FUKIDASHITEXT.Length;
                for (int i = 0; i < column; ++i)
                {
                    for (int j = 0; j < row; ++j)
                    {
                        // Fills each column top to bottom before moving to the next. With 8 rows,
                        // page 1, column 2 and row 3 give 3 + 16 + 24 = 43. The break ends only
                        // the current column; later columns stop at once because their indices are
                        // larger.
                        int index = j + i * row + fukidashiPage_ * column * row;
                        if (index >= textLength) break;
                        // Cells are 80 pixels wide and 34 tall below a 12-pixel header. Within a
                        // cell, the balloon is drawn at offset 21, the seb frame at 38 and the
                        // text strip at 21 from the cell top.
                        int drawX = i * 80 - 2;
                        int drawY = j * 34 + 12;
                        apdat_.DrawFukidashiImg(g, index, drawX + 42, drawY + 21);
                        apdat_.resCom_.DrawSeb(g, drawX + 42, drawY + 17 + 21, 10);
                        // Text strips are stacked 10 pixels apart in resFukidashi_.img[0], so
                        // entry index is cut from source y index × 10 at 80 × 10 pixels.
                        g.DrawImage(apdat_.resFukidashi_.img[0], drawX, drawY + 17 + 4, 0, index * 10, 80, 10);
                    }
                }

                int y2 = view_.GetGameHeight() - 20;

                surface.GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                surface.GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));
            }
            else if (state_ == STATE_FUKIDASHI2)
            {
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), AppData.ColorGray);

                g.SetColor(AppData.ColorWhite);
                g.DrawString((fukidashiPage_ + 1) + "/" + FUKIDASHI2_PAGE_MAX, 15, 0);

                int column = PAGE_COLUMN_MAX;
                int row = (view_.GetGameHeight() - PAGE_LABEL_HEIGHT - 30) / PAGE_ITEM_HEIGHT;
                int textLength = DEBUG_FUKIDASHI_TEXT.Length;
                for (int i = 0; i < column; ++i)
                {
                    for (int j = 0; j < row; ++j)
                    {
                        int index = j + i * row + fukidashiPage_ * column * row;
                        if (index >= textLength) break;
                        int drawX = i * 80 - 2;
                        int drawY = j * 34 + 12;
                        // Same grid as the first gallery. Each sample is drawn by DrawFukidashiImg
                        // and again by SubForm.DrawFukidashiOLD 17 pixels lower, both in the
                        // sample's color.
                        apdat_.DrawFukidashiImg(g, DEBUG_FUKIDASHI_TEXT[index], drawX + 42, drawY + 21, DEBUG_FUKIDASHI_COLOR[index]);

                        SubForm.DrawFukidashiOLD(g, DEBUG_FUKIDASHI_TEXT[index], drawX + 42, drawY + 17 + 21, DEBUG_FUKIDASHI_COLOR[index]);
                    }
                }

                int y2 = view_.GetGameHeight() - 20;

                surface.GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                surface.GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));
            }
        }

        /// <summary>
        /// Draws a 60 × 30 decide button in the bottom-right corner, filled cyan while the 1
        /// &lt;&lt; 20 key is held. Its touch value is 20, the shift Update checks for decide.
        /// </summary>
        void DrawSelectButton(Graphics g)
        {
            int width = 60;
            int height = 30;
            int x = view_.GetGameWidth() - width;
            int y = view_.GetGameHeight() - height;
            g.SetColor(DEF_CURSOR_COLOR);
            g.DrawRect2(x, y, width + 1, height + 1);

            if (canvas_.CheckKeyState(1 << 20))
            {
                g.SetColor(0, 255, 255);
                g.FillRect(x + 1, y + 1, width, height);
            }

            ext.util.Lib.DrawString2(g, "決定", x, y, width, height, 34);
            surface.GameView.AddTouch(g, 5, x, y, width, height, 20, TouchOption.Create().Margin(0, 0, 0, 0));
        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            return true;
        }


        /// <summary>
        /// Switches screen and puts the cursor back on row 0; scrollValue_ is left as it was.
        /// </summary>
        void ChangeState(int state)
        {
            state_ = state;
            select_ = 0;
        }

        /// <summary>
        /// Touch types carry an id in their high 16 bits and extra data in the low ones. Masking
        /// turns (1 &lt;&lt; 17) | 5 = 0x20005 into 0x20000, so every row touch reads select_.
        /// Types other than 1 &lt;&lt; 17 and 1 &lt;&lt; 18 go to the base form.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            type = type & unchecked((int)0xffff_0000); //16bitの下位4bitもあり
            switch (type)
            {
                case 1 << 17:
                    return select_;
                case 1 << 18:
                    return scrollValue_;
                default:
                    return base.GetTouchValue(type, index);
            }
        }
        /// <summary>
        /// Mirrors GetTouchValue: a touch on a row or the scroll strip writes select_ or
        /// scrollValue_ directly, without the wrapping Update applies to key input.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            type = type & unchecked((int)0xffff_0000); //16bitの下位4bitもあり
            switch (type)
            {
                case 1 << 17:
                    select_ = value;
                    break;
                case 1 << 18:
                    scrollValue_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }
    }
}
