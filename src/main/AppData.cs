/*
 * Starts new games, loads and saves game state, and supplies drawing, number-formatting,
 * translation and server-URL helpers for the partial AppData class. Two Property objects hold the
 * data: sysSave_ is the system save that every game shares, and save_ is the save for one slot.
 * Both are stored in RecordStore 0. LoadGame saves and reloads the system record before reading a
 * slot. _saveGame writes the shared lists into sysSave_ and the per-slot lists and blobs into
 * save_, then writes the slot record and calls SaveSystem. SerializeData and DeserializeData share
 * a record format that starts with a count, and each record carries its index and length.
 */
using System;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.math;
using bririlin.unity.native;
using java.io;
using java.lang;
using java.util;
using ext.util;
using game;
using form;
using surface;
using system;
using UnityEngine;
using data;
using Assets.Scripts.data;
using Graphics = bririlin.unity.ui.Graphics;
using Font = bririlin.unity.ui.Font;
using Image = bririlin.unity.ui.Image;
using Object = System.Object;

namespace main
{
    public partial class AppData : SaveRecorder
    {
        //----------------------------------
        // 新規ゲーム開始
        // @param mapDataId  地図ID
        // @param firstGame  最初のゲームか？
        //----------------------------------
        public bool NewGame(int mapDataId, bool firstGame)
        {
            // The map data id also serves as the current save slot. It is stored in the field and
            // in the system save, and the system save is written at once, before any new game
            // state exists.
            currentSaveSlot_ = mapDataId;
            sysSave_.ints[SYSSAVEI_CURRENT_SAVE] = mapDataId;
            SaveSystem();

            // Replaces any previous save_ with a fresh Property built from the default tables, so
            // nothing from a game loaded earlier leaks into this one.
            save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
            save_.strs[SAVES_NAME] = GetStationName(mapDataId);
            save_.ints[9] = 3;

            save_.ints[13] = Lib.ConvertHourToTime(7);
            InitGameData();

            // On games after the first, the system record is reloaded from storage and its shared
            // lists are applied to the live data arrays. That carries shared progress into the new
            // game before the shared mail is restored.
            if (!firstGame) {
                LoadSystem();
                LoadShareData();
                ShareGameData();

                // 共有郵便関連の初期設定
                ByteArrayInputStream bis;
                bis = new ByteArrayInputStream(sysSave_.bins[10]);
                MailManager.DeserializeShare(bis);
                bis.Close();
            }

            InitMenuState();
            InitTargetCustomerSlot();

            // If Map.Create gives null, the method returns false. By then save_ has been rebuilt
            // and the system save has already been written with the new slot.
            map_ = Map.Create(mapDataId);
            if (map_ == null) {
                return false;
            }
            map_.NewGameInit();
            // Copies the map's base population into index 18. LoadGame later compares index 18
            // with this same base value.
            save_.ints[18] = map_.GetMapData().population_;

            TrainManager trainManager = TrainManager.GetInstance();
            trainManager.Init();
            // Creates a single train set from the first car model and binds it to the first
            // platform, so carModels_ needs at least one element.
            TrainSet trainSet = trainManager.CreateTrainSet(0, new CarModel[]{carModels_[0]});
            trainSet.BindPlatform(map_.platforms_.FirstElement());

            // The first pass moves routes to state 1 when they pass Check(1) and have found points
            // on this map. The second pass gives the first platform the first such route in array
            // order, and leaves it unchanged if there is none.
            foreach (RouteData r in routeData_) {
                //取得後が観測対象
                if (r.Check(1)) {
                    if (r.foundRoutePoints_[mapDataId] > 0) {
                        r.ChangeState(1);
                    }
                }
            }

            foreach (RouteData r in routeData_) {
                if (r.state_ == 1) {
                    map_.platforms_.FirstElement().Route = r.id_;
                    break;
                }
            }

            ResearchManager.GetInstance().UpdateResearchList(true);
            map_.Setup();
            map_.NewGameSetup();

            // Searches the ground floor for a chip whose model id is 63 and stores its draw
            // position, shifted by +30 and -15, in indices 1 and 2. For example, drawX_ 100 and
            // drawY_ 200 give 130 and 185. If no chip is found, both are 0.
            MapChip mc = map_.SearchMapChip(map_.GetGroundFloorIndex(), (MapChip c) => c.GetModelId() == 63, null);
            
            if (mc == null) {
                save_.ints[1] = 0;
                save_.ints[2] = 0;
            }  else {
                save_.ints[1] = mc.drawX_ + 30;
                save_.ints[2] = mc.drawY_ - 15;
            }

            UpdateRanking();
            InitBuildHistory();
            delayEvents_ = new Vector<DelayEvent>();
            BririlinService.GetInstance().NewGame(false);
            // GetPriority returns index 3. LoadGame sets system index 32 to 1 whenever this value
            // is still 0.
            save_.ints[3] = 0;
            canvas_.SetLinearFilterEnable(false);
            // The start timestamp in lngs[7] is set only when it is zero, and the total in lngs[8]
            // is reset with it. _saveGame then adds the time since lngs[7] to lngs[8].
            if (sysSave_.lngs[7] == 0) {
                sysSave_.lngs[7] = GetTimeMillis();
                sysSave_.lngs[8] = 0;
            }

            ConfigForWeakDrawDevice();
            sysSave_.ints[9] = 0;
            return true;
        }

        //-----------------------------------------------
        // グラデーション付き枠を描く
        // 底辺影有り
        //-----------------------------------------------
        public static void DrawShadedBox(Graphics g, int x, int y, int w, int h, int borderColor, int bgColor, int shadeColor)
        {
            // Draws the shade rectangle at full size first. The border rectangle is one pixel
            // narrower and shorter and is drawn over it, so the shade colour stays visible only
            // along the right and bottom edges. The fill is inset one pixel inside the border.
            g.SetColor(shadeColor);
            g.DrawRect(x, y, w, h);
            g.SetColor(borderColor);
            g.DrawRect(x, y, w - 1, h - 1);
            g.SetColor(bgColor);
            g.FillRect(x + 1, y + 1, w - 2, h - 2);
        }

        public string GetHttpErrorText()
        {
            // When Http has no error text, this falls back to a fixed Japanese message that asks
            // the user to allow communication and check the signal.
            string text = Http.GetErrorText();
            if (text == null) {
                text = "通信を許可し電波状況\nを確認して下さい";
            }
            return text;
        }

        // リソースマネージャ制作前に作った花びら描画メソッド。
        public void DrawSebFlip(Graphics g, int x, int y, ResourceManager res, int sebId, int frame, int flipmode)
        {
            // Each sprite of the frame is an int array. Index 1 is the image index, and sprites
            // with a negative image index are skipped. Indices 2 to 5 go to DrawImage as given,
            // and 6 and 7 are offsets from x and y.
            Seb seb = res.seb[sebId];
            Object[] spr = seb.GetSprites(frame);
            foreach (int[] fig in spr) {
                if (fig[1] < 0) {
                    continue;
                }
                // The flip mode is set before each draw and reset to FLIP_NONE straight after, so
                // drawing done later on the same Graphics is never flipped.
                g.SetFlipMode(flipmode);
                g.DrawImage(res.img[fig[1]], x + fig[6], y + fig[7], fig[2], fig[3], fig[4], fig[5]);
                g.SetFlipMode(Graphics.FLIP_NONE);
            }
        }

        //------------------------------------
        // セーブデータの優先順位を取得する
        // @return 優先順位
        //------------------------------------
        public int GetPriority()
        {
            // Returns 0 when no game save is loaded, so callers can ask before any game has
            // started.
            if (save_ == null) {
                return 0;
            }
            return save_.ints[3];
        }

        //------------------------------------
        // システムセーブデータの初期化
        //------------------------------------
        public void InitSystemSaveData()
        {
            // Rebuilds the system save from its defaults. When Config.MUTE_SE is set and platform_
            // starts with "ap", int index 4 is set to 0.
            sysSave_ = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
            if (Config.MUTE_SE && platform_.StartsWith("ap")) {
                sysSave_.ints[4] = 0;
            }
        }

        //-------------------------------------------------------------
        // システムセーブデータのロード
        // @param data null 以外なら、そのデータをロードする
        // @return true = セーブデータあり、 false = セーブデータなし
        //-------------------------------------------------------------
        public bool LoadSystem(byte[] data=null)
        {
            // When no data is passed, the store is opened and record 0 is read. If the store has
            // no records, the method returns false and sysSave_ is left untouched. The finally
            // block still closes the store on that early return.
            RecordStore rs = null;
            try {
                if (data == null) {
                    rs = RecordStore.OpenRecordStore(0);
                    if (rs.GetNumRecords() == 0) {
                        return false;
                    }
                    data = RecordStore.ReadRecord(0, 0);
                }
                // The defaults are rebuilt before the bytes are loaded. After loading, int index
                // 11 is forced to 1.
                InitSystemSaveData();
                sysSave_.Load(data);

                if (sysSave_.ints[11] != 1) {
                    sysSave_.ints[11] = 1;
                }
            } finally {
                if (rs != null) {
                    rs.CloseRecordStore();
                    rs = null;
                }
            }

            return true;
        }

        //--------------------------------------
        // システムセーブ時に呼ばれます。
        // ここにゲーム独自のセーブ処理を追加
        //--------------------------------------
        public override void OnSaveSystem()
        {
            // The lock keeps system saves from running at the same time, since each one reads,
            // rewrites and reopens the same store.
            lock (SaveSystemLockObj_) {
                RecordStore rs = null;
                try {
                    rs = RecordStore.OpenRecordStore(0);
                    try {
                        // Makes a backup copy of record 0 in record 11. The copy is written only
                        // if the old bytes parse as a Property. Any failure, such as a missing
                        // record, is swallowed so that the save itself goes ahead.
                        byte[] data = rs.ReadRecord(0);
                        Property prop = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
                        prop.Load(data);
                        rs.WriteRecord(11, data);
                    } catch (Exception) {}

                    BririlinService service = BririlinService.GetInstance();
                    if (service.IsInit()) {
                        // The service blob is refreshed only when the service is initialised;
                        // otherwise the previous bytes in bins[0] are kept. The image atlas list
                        // is always rebuilt.
                        sysSave_.bins[0] = service.Write();
                    }
                    sysSave_.bins[11] = SerializeImageAtlas();

                    // A version of -1 means none has been stored yet, and APPLI_VERSION is written
                    // in its place once.
                    if (sysSave_.ints[12] == -1) {
                        sysSave_.ints[12] = APPLI_VERSION;
                    }

                    byte[] ba = sysSave_.ToByteArray();
                    // The first handle is closed before the store is opened again; the finally
                    // block closes the second.
                    rs.CloseRecordStore();
                    rs = RecordStore.OpenRecordStore(0);
                    // The same bytes go to record 0, to the mirror in record 22, and to the plugin
                    // preference "sys".
                    rs.WriteRecord(0, ba);
                    rs.WriteRecord(22, ba);
                    BririlinPlugin.PutPreference("sys", ba);
                    Log.Info("system save size = " + ba.Length + "byte", null);
                } finally {
                    if (rs != null) {
                        rs.CloseRecordStore();
                    }
                }
            }
        }

        //----------------------------------------------
        // セーブデータ用メソッド
        // データリストを取得する
        //
        // セーブするデータの一覧。{それぞれのbaseclass配列, セーブインデックス}
        //----------------------------------------------
        private Object[][] GetDataList()
        {
            // Each pair holds a data array and the index in save_.bins where it is stored. Save
            // and load use this same list, so changing an index makes existing slot saves read the
            // wrong blob. The indices used here do not overlap 0, 5, 6, 7, 11 and 13 to 17, which
            // hold other blobs.
            Object[][] dataList = new Object[][] {
                new Object[] { characters_, 1 },
                new Object[] { chipModels_, 2 },
                new Object[] { itemData_, 3 },
                new Object[] { carModels_, 4 },
                new Object[] { routeData_, 8 },
                new Object[] { researchData_, 9 },
                new Object[] { mapList_, 10 },
                new Object[] { eventData_, 12 },
                new Object[] { seasonEventData_, 18 }
            };
            return dataList;
        }

        //----------------------------------------------
        // セーブデータ用メソッド
        // 共有データリストを取得する
        //
        // セーブするデータの一覧。{それぞれのbaseclass配列, セーブインデックス}
        //----------------------------------------------
        private Object[][] GetShareDataList()
        {
            // The shared list writes into sysSave_.bins and avoids 0, 7, 10 and 11, which hold the
            // service, game, mail and atlas blobs. tutorialData_ and missionData_ are stored only
            // here. routeData_, mapList_ and seasonEventData_ are stored only in slot saves.
            Object[][] dataList = new Object[][] {
                new Object[] { characters_, 3 },
                new Object[] { chipModels_, 1 },
                new Object[] { itemData_, 5 },
                new Object[] { carModels_, 2 },
                new Object[] { researchData_, 4 },
                new Object[] { eventData_, 6 },
                new Object[] { tutorialData_, 8 },
                new Object[] { missionData_, 9 }
            };
            return dataList;
        }

        public void LoadShareData()
        {
            // Applies the shared blobs through DeserializeShare, so only the shared part of each
            // object is overwritten.
            DeserializeData(GetShareDataList(), sysSave_, true);
        }

        //----------------------------------
        // ゲームロード
        // @param slot セーブデータ番号 0 〜
        // @param byte[] null 以外なら、そのデータをロードする
        //----------------------------------
        public void LoadGame(int slot, byte[] data=null)
        {
            // The system save is written and then read back first, so sysSave_ matches the stored
            // copy before the shared blobs are taken from it.
            RecordStore rs = null;
            ByteArrayInputStream bis = null;
            SaveSystem();
            LoadSystem();
            try {
                rs = RecordStore.OpenRecordStore(0);
                if (data == null) {
                    // Slot n is read from record 1 + n; for example, slot 0 is record 1. This
                    // matches where _saveGame writes it.
                    data = RecordStore.ReadRecord(0, 1 + slot);
                }
                save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
                save_.Load(data);
                Log.Info("セーブデータバージョン = " + apdat_.save_.ints[6], null);
                // The shared lists are restored before the per-slot lists, so the values from the
                // slot save win for any object that appears in both.
                LoadShareData();

                bis = new ByteArrayInputStream(sysSave_.bins[7]);
                game_.DeserializeShare(bis);
                bis.Close();

                bis = new ByteArrayInputStream(sysSave_.bins[10]);
                MailManager.DeserializeShare(bis);
                bis.Close();

                bis = new ByteArrayInputStream(sysSave_.bins[11]);
                DeserializeData(GetDataList(), save_, false);

                bis = new ByteArrayInputStream(save_.bins[0]);
                // The map is rebuilt first because Setup and each Human constructor below need
                // map_.
                map_ = new Map();
                map_.Deserialize(bis);
                bis.Close();

                // 電車
                bis = new ByteArrayInputStream(save_.bins[5]);
                TrainManager.GetInstance().Deserialize(bis);
                bis.Close();

                BalanceRecordManager.GetInstance().Deserialize(save_.bins[6]);

                bis = new ByteArrayInputStream(save_.bins[7]);
                customerSlots_ = Lib.DeserializeIntDoubleArray(bis);
                bis.Close();

                bis = new ByteArrayInputStream(save_.bins[11]);
                game_.Deserialize(bis);
                bis.Close();

                bis = new ByteArrayInputStream(save_.bins[13]);
                ResearchManager.GetInstance().Deserialize(bis);
                bis.Close();

                bis = new ByteArrayInputStream(save_.bins[14]);
                MailManager.Deserialize(bis);
                bis.Close();

                // The delay events are stored as an int count followed by each event. The list is
                // replaced, not appended to.
                delayEvents_ = new Vector<DelayEvent>();
                bis = new ByteArrayInputStream(save_.bins[16]);
                int count = StreamUtil.ReadInt(bis);
                for (int i = 0; i < count; i++) {
                    DelayEvent e = new DelayEvent();
                    e.Deserialize(bis);
                    delayEvents_.Add(e);
                }
                bis.Close();

                // Setup runs before the humans are read, so the elevators and chips exist when
                // DeserializeHumanFinal looks them up.
                map_.Setup();

                // 住人が未設定なので兼ねる。
                map_.allHumans_ = new Vector<Human>();
                bis = new ByteArrayInputStream(save_.bins[17]);
                count = StreamUtil.ReadInt(bis);
                for (int i = 0; i < count; i++) {
                    Human human = new Human(map_);
                    human.Deserialize(bis);
                    map_.allHumans_.Add(human);
                }
                bis.Close();

                DeserializeHumanFinal();
                // The build history comes from the per-map system property. When that yields null,
                // it falls back to ten entries of -1.
                Property sys = GetSysGame(GetCurrentMapDataId());
                buildHistory_ = Lib.ByteArrayToIntArray(sys.bins[0]);
                if (buildHistory_ == null) {
                    buildHistory_ = Lib.CreateIntArray(10, -1);
                }

                UpdateCharasCurrentNum();
                ResearchManager.GetInstance().UpdateSkillValues();

                BririlinService.GetInstance().LoadGame(save_.bins[15]);
                sysSave_.lngs[7] = GetTimeMillis();

                ChangeResolution();
                ChangeHumanDrawCut();

                MapData md = map_.GetMapData();
                // When the stored population is at or below the map's base value, it is replaced
                // by the population from the pop event for town level index 22, at this map's id.
                // The town level must be at least 1.
                if (save_.ints[18] <= md.population_) {
                    int townLevel = save_.ints[22];
                    PopEventData popEvent = popEventData_[townLevel-1];
                    save_.ints[18] = popEvent.population_[md.id_];
                }

                if (save_.ints[3] == 0) {
                    sysSave_.ints[32] = 1;
                } else {
                    sysSave_.ints[32] = 0;
                }
                // Menu 25 is opened only if it is not open already, which avoids opening it twice.
                if (!IsMenuOpen(25)) {
                    OpenMenu(25, true);
                }
                ConfigForWeakDrawDevice();
            } finally {
                // Closes the last stream and the store opened at the start, even when reading
                // fails part way through.
                if (bis != null) {
                    bis.Close();
                    bis = null;
                }
                if (rs != null) {
                    rs.CloseRecordStore();
                    rs = null;
                }
            }
            // After loading, every blob in save_ is replaced by an empty array, because the live
            // objects now hold the data. A later save fills each blob it writes again from those
            // objects.
            for (int i = 0; i < save_.bins.Length; i++) {
                save_.bins[i] = new byte[0];
            }
        }


        private void DeserializeHumanFinal()
        {
            // Humans in state 3 register again with the elevator at their queue cell. If there is
            // no elevator there, they drop their script, return to state 0 and are sent on to the
            // next facility from the chip they stand on.
            foreach (Human human in map_.allHumans_) {
                if (human.state_ == 3) {
                    Elevator elevator = map_.GetElevator(human.floor_, human.queueXi_, human.queueYi_);
                    if (elevator == null) {
                        // エレベーターが見つからなかったので、次の施設を探させる
                        human.ClearScript();
                        human.ChangeState(0);
                        human.GoToNextFacility(map_.GetMapChip(human.floor_, human.x_, human.y_), null);
                    } else {
                        elevator.OnRequest(human.floor_);
                    }
                }
            }

            // Humans in state 4 are added back to the elevator found through the parent of the
            // chip they stand on. This runs as a second pass, after every state 3 request has been
            // made.
            foreach (Human human in map_.allHumans_) {
                if (human.state_ == 4) {
                    MapChip chip = map_.GetMapChip(human.floor_, human.x_, human.y_);
                    if (chip != null) {
                        chip = chip.GetParent();
                        Elevator elevator = map_.GetElevator(chip.floor_, chip.xi_, chip.yi_);
                        if (elevator != null) {
                            elevator.AddHuman(human);
                        }
                    }
                }
            }
        }

        public void OnGameLoaded()
        {
        }

        //--------------------------------------------
        // セーブ時に呼ばれます。
        // ここにゲーム独自のセーブ処理を追加
        // @param auto オートセーブによる保存なら true
        //--------------------------------------------
        public override void OnSaveGame(bool auto)
        {
            // If saving runs out of memory, unused images are released, a collection is forced and
            // the save is tried once more. A second failure is not caught.
            try {
                _saveGame();
            } catch (OutOfMemoryException) {
                if (Config.PRINT) {
                    Lib.Log("------ oom save ------");
                }
                Lib.AllUnuseImage();
                Lib.Gc();
                _saveGame();
            }
        }

        private void _saveGame()
        {
            RecordStore rs = null;
            ByteArrayOutputStream bos = null;
            // セーブデータを控えておく
            try {
                // Before writing, the current slot record (1 + slot) is parsed and copied to the
                // backup record 12 + slot. Any error is ignored, so a missing first save does not
                // stop the save.
                rs = RecordStore.OpenRecordStore(0);
                byte[] lastData = rs.ReadRecord(1 + currentSaveSlot_);
                Property lastSave = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
                lastSave.Load(lastData);
                rs.WriteRecord(12 + currentSaveSlot_, lastData);
            } catch (Exception) {
            } finally {
                if (rs != null) {
                    rs.CloseRecordStore();
                    rs = null;
                }
            }

            // saveLine_ counts the steps that have finished, including one for each list in
            // SerializeData. If a step fails, the count goes into the error text so the failing
            // step can be found.
            saveLine_ = 0;
            try {
                // Sets the save version in index 6, which LoadGame logs after reading.
                save_.ints[6] = 1;
                // The shared lists and the shared game and mail blobs go into sysSave_. They are
                // written to storage only by the SaveSystem call further down.
                SerializeData(GetShareDataList(), sysSave_, true);
                saveLine_++;

                bos = new ByteArrayOutputStream();
                game_.SerializeShare(bos);
                sysSave_.bins[7] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                MailManager.SerializeShare(bos);
                sysSave_.bins[10] = bos.ToByteArray();
                saveLine_++;
                SerializeData(GetDataList(), save_, false);
                saveLine_++;

                bos = new ByteArrayOutputStream();
                maps_[0].Serialize(bos);
                save_.bins[0] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                TrainManager.GetInstance().Serialize(bos);
                save_.bins[5] = bos.ToByteArray();
                saveLine_++;
                save_.bins[6] = BalanceRecordManager.GetInstance().Serialize();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                Lib.SerializeIntDoubleArray(bos, customerSlots_);
                save_.bins[7] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                game_.Serialize(bos);
                save_.bins[11] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                ResearchManager.GetInstance().Serialize(bos);
                save_.bins[13] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                MailManager.Serialize(bos);
                save_.bins[14] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(bos, delayEvents_.Size());
                foreach (DelayEvent ev in delayEvents_) {
                    ev.Serialize(bos);
                }
                save_.bins[16] = bos.ToByteArray();
                saveLine_++;

                bos = new ByteArrayOutputStream();
                StreamUtil.WriteInt(bos, map_.allHumans_.Size());
                foreach (Human human in map_.allHumans_) {
                    human.Serialize(bos);
                }
                save_.bins[17] = bos.ToByteArray();
                saveLine_++;

                save_.bins[15] = BririlinService.GetInstance().WriteGame();
                saveLine_++;

                // Adds the time since the last timestamp to the total and moves the timestamp
                // forward. For example, lngs[7] 1000 and time 61000 add 60000 to lngs[8].
                long time = GetTimeMillis();
                sysSave_.lngs[8] += time - sysSave_.lngs[7];
                sysSave_.lngs[7] = time;
                Log.Info("save data version = " + save_.ints[6], null);

                byte[] ba = save_.ToByteArray();
                rs = RecordStore.OpenRecordStore(0);
                // Writes the slot to record 1 + slot, to the mirror 23 + slot and to the
                // preference "save" + slot. These are the same numbers LoadGame and the backup
                // step use.
                rs.WriteRecord(1 + currentSaveSlot_, ba);
                rs.WriteRecord(23 + currentSaveSlot_, ba);
                BririlinPlugin.PutPreference("save" + currentSaveSlot_, ba);
                saveLine_++;
                sysSave_.ints[17] = currentSaveSlot_;

                // The profile for this slot in the system save holds the summary values: the
                // packed date, year, month, population, money as text and build history.
                Property profile = sysSave_.pros[currentSaveSlot_];
                // 年xx : 月yy : 日zz
                // 最後にセーブを行った日時
                //   xxxx
                //     05
                //       29 = 20120529
                profile.ints[1] = GetYear() * 100 * 100 + save_.ints[10] * 100 + save_.ints[11];
                profile.ints[2] = GetYear(); // 年
                profile.ints[3] = save_.ints[10]; // 月
                profile.ints[11] = save_.ints[18]; // 人口
                profile.strs[1] = JString.ValueOf(GetMoney()); // お金の文字列
                profile.bins[0] = Lib.IntArrayToByteArray(buildHistory_);
                saveLine_++;

                // The system save is written after the slot record, so the stored profile and
                // shared blobs describe the slot just saved.
                SaveSystem();
                saveLine_++;

                if (Config.PRINT) {
                    int size = save_.ToByteArray().Length;
                    // Shows the size in kilobytes with two hundredths digits. For example, 2560
                    // bytes gives 2 and 512 * 100 / 1024 = 50, so "2.50kb".
                    Log.Info("save:" + size + "byte (" + (size / 1024) + "." + (size % 1024 * 100 / 1024)  + "kb)", null);
                }
                saveLine_++;

                if (GameDefines.ISSaveOut) {
                    MonkeyData.SaveDataToAndroidExternDir(save_.ToByteArray());
                }
                
                Log.Info("save count max = " + saveLine_, null);

            } catch (Exception e) {
                // The step count and the exception text are stored in system string index 4 and
                // saved in a best-effort way before the exception is rethrown.
                apdat_.sysSave_.strs[4] = "saveLine: " + saveLine_ + ", " + e.ToString();
                try {
                    SaveSystem();
                } catch (Exception) {}
                if (Config.PRINT) {
                    Lib.Log("セーブエラー: " + saveLine_);
                }
                throw e;
            } finally {
                if (bos != null) {
                    bos.Close();
                    bos = null;
                }
                if (rs != null) {
                    rs.CloseRecordStore();
                    rs = null;
                }
            }
            // Only in debug builds, and only when loadAfterSave_ is set, the last saved slot is
            // loaded straight back and the slot indices are logged.
            if (Config.DEBUG && loadAfterSave_) {
                LoadGame(sysSave_.ints[SYSSAVEI_LAST_SAVE_SLOT]);
                Log.Println("Loaded");
                Log.Println("currentSaveSlot_ = " + currentSaveSlot_);
                Log.Println("SYSSAVEI_LAST_SAVE_SLOT = " + sysSave_.ints[SYSSAVEI_LAST_SAVE_SLOT]);
                Log.Println("SYSSAVEI_CURRENT_SAVE = " + sysSave_.ints[SYSSAVEI_CURRENT_SAVE]);
            }
        }

        //---------------------------
        // データの復元 (Load処理)
        // @param dataList  セーブリスト
        // @param property  保存しているデータ
        // @param share     共有するかどうか
        //---------------------------
        private void DeserializeData(Object[][] dataList, Property property, bool share)
        {
            // Each blob starts with a short count. Each record is a short array index, an int byte
            // length and the payload. Null arrays are skipped without reading their blob.
            for (int i = 0; i < dataList.Length; i++) {
                BaseData[] data = (BaseData[])dataList[i][0];
                int index = (int)dataList[i][1];
                if (data == null) {
                    continue;
                }
                ByteArrayInputStream bis = new ByteArrayInputStream(property.bins[index]);
                try {
                    int count = StreamUtil.ReadShort(bis);
                    for (int j = 0; j < count; j++) {
                        int k = StreamUtil.ReadShort(bis);
                        int size = StreamUtil.ReadInt(bis);

                        // Records whose index is outside the array or whose slot is null are
                        // skipped by their stored length. A save written with more entries than
                        // the current array can still be read.
                        if (k < data.Length && data[k] != null) {
                            if (share) {
                                data[k].DeserializeShare(bis);
                            } else {
                                // A full load also calls Deserialized on each object after its
                                // bytes are read. The shared path does not call it.
                                data[k].Deserialize(bis);
                                data[k].Deserialized();
                            }
                        } else {
                            bis.Skip(size);
                        }
                    }
                    bis.Close();
                } catch (Exception e) {
                    // Logs which array type failed before rethrowing, since the exception alone
                    // does not say which list was being read.
                    Log.Println("data type = " + data.GetType().Name);
                    throw e;
                }
            }
        }
        //---------------------------
        // データの保存
        // @param dataList  セーブリスト
        // @param property  保存データ
        // @param share     共有するかどうか
        //---------------------------
        private void SerializeData(Object[][] dataList, Property property, bool share)
        {
            // bos2 holds one object's payload so its length can be written before it. bos gathers
            // one whole list blob. Both are reset and reused across the loop.
            ByteArrayOutputStream bos = new ByteArrayOutputStream();
            ByteArrayOutputStream bos2 = new ByteArrayOutputStream();
            for (int i = 0; i < dataList.Length; i++) {
                BaseData[] data = dataList[i][0] as BaseData[];
                int index = (int)dataList[i][1];
                if (data == null) {
                    continue;
                }
                bos.Reset();
                int count = 0;
                // Non-null entries are counted first, because the count is written before the
                // records. For example, [A, null, B] gives count 2, then records for indices 0 and
                // 2.
                for (int j = 0; j < data.Length; j++) {
                    if (data[j] != null) {
                        count++;
                    }
                }
                StreamUtil.WriteShort(bos, (short)count);
                for (int j = 0; j < data.Length; j++) {
                    if (data[j] == null) {
                        continue;
                    }
                    bos2.Reset();
                    if (share) {
                        data[j].SerializeShare(bos2);
                    } else {
                        data[j].Serialize(bos2);
                    }
                    byte[] ba = bos2.ToByteArray();
                    // The count and the index are written as shorts, so an array can be indexed
                    // only up to 32767.
                    StreamUtil.WriteShort(bos, (short)j);
                    StreamUtil.WriteInt(bos, ba.Length);
                    StreamUtil.Write(bos, ba);
                }
                property.bins[index] = bos.ToByteArray();
                saveLine_++;
            }
            bos2.Close();
        }

        private byte[] SerializeImageAtlas()
        {
            ByteArrayOutputStream bos = new ByteArrayOutputStream();
            ImageAtlasManager im = ImageAtlasManager.GetInstance();

            // Stores an int count, then for each atlas its index and its hint string, in atlas
            // order.
            int count = im.GetAtlasCount();
            StreamUtil.WriteInt(bos, count);
            for (int i = 0; i < count; i++) {
                ImageAtlas ia = im.GetAtlas(i);
                StreamUtil.WriteInt(bos, i);
                StreamUtil.WriteString(bos, ia.GetHint());
            }

            return bos.ToByteArray();
        }

        //--------------------------------------------------
        // テキスト言語変換メソッド (Language.TranslateText)
        //--------------------------------------------------
        public static string LT(string text)
        {
            // Translates the text with the flag set to true. The overloads below then pass the
            // translated text and the argument to StringUtil.Replace.
            return Language.TranslateText(text, true);
        }

        public static string LT(string text, long arg)
        {
            text = Language.TranslateText(text, true);
            return StringUtil.Replace(text, JString.ValueOf(arg));
        }

        public static string LT(string text, string arg)
        {
            text = Language.TranslateText(text, true);
            return StringUtil.Replace(text, arg);
        }

        public long GetHighScore()
        {
            // The four score values use long indices 0 to 3 of the system save, so they persist
            // with it and are shared by all slots.
            return sysSave_.lngs[0];
        }

        public void SetHighScore(long score)
        {
            sysSave_.lngs[0] = score;
        }

        public long GetNetHighScore()
        {
            return sysSave_.lngs[1];
        }

        public void SetNetHighScore(long score)
        {
            sysSave_.lngs[1] = score;
        }

        public long GetMoneyHighScore()
        {
            return sysSave_.lngs[2];
        }

        public void SetMoneyHighScore(long score)
        {
            sysSave_.lngs[2] = score;
        }

        public long GetMoneyNetHighScore()
        {
            return sysSave_.lngs[3];
        }

        public void SetMoneyNetHighScore(long score)
        {
            sysSave_.lngs[3] = score;
        }

        public byte[][] PhpDlFile(string dir, string file)
        {
            // For example, dir "a" and file "b" give URL_DATA + "a/b.dat". A null dir leaves out
            // the folder part.
            string url = Config.URL_DATA + (dir == null ? string.Empty : dir + "/") + file + ".dat";
            return Http.Connect(url, null, false, true);
        }

        public string CgiRegistScoreURL(string m, string s, string r)
        {
            // MakeQuery leaves out any null parameter, key included. For example, m "1", s null
            // and r "x" give URL_REGIST_SCORE&ver=APPLI_VERSION&m=1&r=x.
            m = MakeQuery("&m=", m);
            s = MakeQuery("&s=", s);
            r = MakeQuery("&r=", r);
            return Config.URL_REGIST_SCORE + "&ver=" + APPLI_VERSION + m + s + r;
        }

        public string CgiRankingURL(string m, string r, string p)
        {
            m = MakeQuery("&m=", m);
            r = MakeQuery("&r=", r);
            p = MakeQuery("&p=", p);

            return Config.URL_RANKING + "&ver=" + APPLI_VERSION + m + r + p;
        }

        public static string MakeQuery(string query, string param)
        {
            if (param == null) {
                return string.Empty;
            }
            return query + param;
        }

        public static string YEN(long value)
        {
            return YEN(value, true);
        }

        public static string YEN(long value, bool comma)
        {
            return YEN("円", value, comma);
        }
        
        public static string YEN(string text, long value)
        {
            return YEN(text, value, true);
        }

        public static string YEN(string text, long value, bool comma)
        {
            // For the "万円" and "万" suffixes, Japanese adds the suffix and other languages show the
            // bare number. Any other text is added only in Japanese, and other languages add "G"
            // instead. For example, 1234567 gives "1,234,567円" or "1,234,567G".
            if (text.Equals("万円") || text.Equals("万")) {
                return Language.Japanese() ? (comma ? Comma(value) : string.Empty + value) + text : (comma ? Comma(value) : string.Empty + value);
            }
            return Language.Japanese() ? (comma ? Comma(value) : string.Empty + value) + text : (comma ? Comma(value) : string.Empty + value) + "G";
        }

        internal static string Comma(long value)
        {
            return Unit(value, true);
        }

        public static string Unit(Int64 value, bool cs)
        {
            // The sign is set aside, digits are taken from the absolute value, and the minus is
            // added back last so it never gets a comma after it.
            bool negative = (value < 0);

            string num = JString.ValueOf(JMath.Abs(value));

            // 3桁ごとのカンマ
            if (cs)
            {
                string s = num;
                num = "";
                int cnt = 0;
                // Builds the result from the right. A comma goes in before every third digit
                // already placed. For example, 1234567 becomes "1,234,567", and with the sign put
                // back, -1234567 becomes "-1,234,567".
                for (int i = s.Length - 1; i >= 0; i--)
                {
                    if (cnt > 0 && cnt % 3 == 0)
                    {
                        num = ',' + num;
                    }

                    num = s.CharAt(i) + num;

                    cnt++;
                }
            }

            // マイナスの値
            if (negative)
            {
                num = "-" + num;
            }

            return num;
        }

        public byte[] CgiRegist(string cm, string r)
        {
            // Builds the registration URL and sends it through Http.Connect. The response bytes
            // are returned as they are.
            string url = CgiRegistURL(cm, r);
            return Http.Connect(url, null, true);
        }

        public string CgiRegistURL(string cm, string r)
        {
            cm = MakeQuery("&cm=", cm);
            r = MakeQuery("&r=", r);
            return Config.URL_REGIST + "&ver=" + APPLI_VERSION + cm + r;
        }

        //-------------------------------------------------------------------------------------------------
        // スクロールバー描画メソッド
        // @param g         Graphicsオブジェクト
        // @param x         描画開始位置 x
        // @param y         描画開始位置 y
        // @param width     スクロールバーの幅
        // @param height    スクロールバーの高さ
        // @param max       合計要素数、画面に表示していない要素も含む
        // @param numView   一度に表示できる要素数
        // @param pos       画面に表示されている一番上の要素の位置
        //-------------------------------------------------------------------------------------------------
        public void DrawScrollBar(Graphics g, int x, int y, int width, int height, int max, int numView, int pos,
                                  int alpha = 255)
        {
            // An alpha of 0 or less draws nothing. Values below 255 switch to a blended render
            // mode, which is put back at the end.
            if (alpha <= 0) {
                return;
            }
            if (alpha < 255) {
                g.SetRenderMode(1, alpha, 255 - alpha);
            }
            
            // スクロールバー背景
            g.SetColor(DEF_SCROLL_BAR_BG_COLOR);
            g.FillRect(x + 1, y + 1, width - 2, height - 2);
            // The knob is drawn only when there are more elements than fit on screen. Otherwise
            // only the track and the border are drawn.
            if (max > 0 && numView > 0 && max > numView)
            {
                // 回転コマ
                if (numView != max)
                {
                    // h is the pixels per element, times 100. For example, height 102, max 10,
                    // numView 4 and pos 6 give h 1000, s 42 and t 60. The knob would then end 2
                    // pixels past the track, so s is cut to 40.
                    int h = (height - 2) * 100 / max;     // 高さ, 100分率の割合数
                    int s = h * numView / 100 + 2;        // スクロールバー本体のサイズ
                    int t = pos * h / 100;                // スクロールの位置

                    // 画面でのスクロールバーの位置
                    int bottomOffset = (y + 1 + t + s) - (y + height - 1);
                    if (bottomOffset > 0)
                    {
                        // スクロール本体があり得ない位置まで描画される。
                        // スクロール本体サイズをオーバーした分を差し引いて回避する
                        s -= bottomOffset;
                    }
                    // Keeps the knob at least one pixel tall after it has been cut at the bottom.
                    s = ClampMin(s, 1);

                    g.SetColor(DEF_SCROLL_BAR_KNOB_BORDER_COLOR);
                    g.DrawRect2(x + 1, y + 1 + t, width - 2, s);

                    g.SetColor(DEF_SCROLL_BAR_KNOB_BG_COLOR);
                    g.FillRect(x + 2, y + 2 + t, width - 4, s - 2);
                }
            }

            // 外枠
            g.SetColor(DEF_SCROLL_BAR_BORDER_COLOR);
            g.DrawRect(x, y, width - 1, height - 1);
            if (alpha < 255) {
                g.SetRenderMode();
            }
        }



        //---------------------------------------------------------------------------------------------------
        // 水平スクロールバー描画メソッド
        // @param g         Graphicsオブジェクト
        // @param x         描画開始位置 x
        // @param y         描画開始位置 y
        // @param width     スクロールバーの幅
        // @param height    スクロールバーの高さ
        // @param max       合計要素数、画面に表示していない要素も含む
        // @param numView   一度に表示できる要素数
        // @param pos       画面に表示されている一番上の要素の位置
        //----------------------------------------------------------------------------------------------------
        public void DrawHorizontalScrollBar(Graphics g, int x, int y, int width, int height, int max, int numView, int pos, int alpha)
        {
            if (alpha <= 0) {
                return;
            }
            if (alpha < 255) {
                g.SetRenderMode(1, alpha, 255 - alpha);
            }

            // スクロールバー背景
            g.SetColor(DEF_SCROLL_BAR_BG_COLOR);
            g.FillRect(x + 1, y + 1, width - 2, height - 2);

            if (max > 0 && numView > 0 && max > numView)
            {
                // 回転コマ
                if (numView != max)
                {
                    // Works like the vertical bar, except that t is the knob length and s is its
                    // offset. For example, width 52, max 5, numView 2 and pos 3 give w 1000, t 22
                    // and s 30. The knob would end 2 pixels past the track, so t becomes 20.
                    int w = (width - 2) * 100 / max;
                    int t = (w * (numView)) / 100 + 2;
                    int s = pos * w / 100;                // スクロールの位置

                    // 画面でのスクロールバーの位置
                    int rightOffset = x + s + t + 1 - (x + width - 1);
                    if (rightOffset > 0) {
                        t -= rightOffset;
                    }

                    g.SetColor(DEF_SCROLL_BAR_KNOB_BORDER_COLOR);
                    g.FillRect(x + 1 + s, y + 1, t, height - 2);

                    g.SetColor(DEF_SCROLL_BAR_KNOB_BG_COLOR);
                    g.FillRect(x + 2 + s, y + 2, t - 2, height - 4);
                }
            }

            // 外枠
            g.SetColor(DEF_SCROLL_BAR_BORDER_COLOR);
            g.DrawRect2(x, y, width, height);
            if (alpha < 255) {
                g.SetRenderMode();
            }
        }

        /// <summary>
        /// 対象物の幅と高さを指定した時に、左上座標の変換量を取得します。
        /// </summary>
        /// <param name="object_w">対象物の幅</param>
        /// <param name="object_h">対象物の高さ</param>
        public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h)
        {
            // Centres the object in the area from GameForm.VIEW_Y down to the bottom of the game,
            // across the full game width.
            return SetOffsetPosCenter(g, object_w, object_h, GameForm.VIEW_Y, GameView.GetInstance ().GetGameHeight () - GameForm.VIEW_Y);
        }

        /// <summary>
        /// 対象物の幅と高さを指定した時に、左上座標の変換量を取得します。
        /// </summary>
        public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h, int offSet_y)
        {
            // Uses a caller-given top, but still takes the area height as game height minus
            // VIEW_Y.
            return SetOffsetPosCenter(g, object_w, object_h, offSet_y, GameView.GetInstance().GetGameHeight() - GameForm.VIEW_Y);
        }

        public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h, int offSet_y, int drawArea_h)
        {
            // Lib.GetAnchorPos works out the top-left corner with anchor 2 inside that area. The
            // offset is applied to the Graphics and also returned, so callers can undo it or reuse
            // it.
            int[] v = Lib.GetAnchorPos(object_w, object_h, 0, offSet_y, GameView.GetInstance().GetGameWidth(), drawArea_h, 2);
            Lib.SetOffsetPos(g, v[0], v[1]);
            return v;
        }

        public static int[] SetOffsetPos(Graphics g, int object_w, int object_h, int offSet_y, int drawArea_h, int anchor)
        {
            // Same as the centred version, but the caller picks the anchor value that is passed to
            // Lib.GetAnchorPos.
            int[] v = Lib.GetAnchorPos(object_w, object_h, 0, offSet_y, GameView.GetInstance().GetGameWidth(), drawArea_h, anchor);
            Lib.SetOffsetPos(g, v[0], v[1]);
            return v;
        }

        public static void FillRectWithFinger(Graphics g, int x, int y, int width, int height, int color)
        {
            // 背景塗り
            g.SetColor(color);
            // Fills the rectangle, then draws the finger sprite 4 pixels inside the right edge, 4
            // pixels above the vertical centre.
            g.FillRect(x, y, width, height);

            // 左向き指
            GetInstance().resCom_.DrawSeb(g, x + width - 4, y + height / 2 - 4, (int)ComSeb.ComSebId.FINGER_RIGHT);
        }

        public static string GetRightAlignNumString(int num, int columnMax)
        {
            string str = string.Empty;

            // Pads with spaces up to columnMax digits. For example, 42 with columnMax 5 gives "
            // 42". The minus sign is not counted, so -42 gets the same three spaces and takes one
            // extra column. Numbers with at least columnMax digits get no padding.
            for (int j = 0; j < columnMax - GetFig(num); j++)
            {
                str += " ";
            }

            str += num;
            return str;
        }

        // 桁取得
        public static int GetFig(long value)
        {
            // Counts decimal digits of the absolute value, and 0 counts as one digit. For example,
            // 12345 gives 5.
            int fig = 1;
            long v = JMath.Abs(value);
            while ((v / 10) > 0)
            {
                v /= 10;
                fig++;
            }

            return fig;
        }

        /// <summary>
        /// 指定した桁（10の位、千の位）の数値を返します
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="fig">桁数</param>
        /// <returns>数値</returns>
        public static int GetFigNumber(int value, int fig)
        {
            // Digit 1 is the ones place. For example, 4321 with fig 3 gives 4321 / 100 = 43, then
            // 43 % 10 = 3.
            return (value / BririlinMath.Pow(10, fig - 1)) % 10;
        }

        /// <summary>
        /// 指定した桁（10の位、千の位）の数値を返します
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="fig">桁数</param>
        /// <returns>数値</returns>
        public static long GetFigNumber(long value, int fig)
        {
            // Same as the int version for longs. C# % keeps the sign, so negative values give
            // negative digits.
            return (value / BririlinMath.Pow(10, fig - 1)) % 10;
        }
    }
}
