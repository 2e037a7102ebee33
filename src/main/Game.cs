/*
 * Advances the station simulation one tick per Update call. The clock lives in save_.ints[13], and
 * when it rolls over it cascades into EndDay, EndMonth and EndYear. Each tick it runs the map and
 * trains, then turns every arrived train's passengers into fare income and new walking Human
 * objects. All money passes through Earn and Spend, which change AppData's money and post the
 * amount to the daily, monthly and yearly ledgers. Fever points wait in feverGaugeAdd_ and drain
 * into feverGauge_ through UpdateFeverGauge. Screens produced at month end are queued until the
 * monthly report has finished.
 */
using java.io;
using java.util;
using bririlin.unity.util;
using bririlin.unity.ui;
using data;
using ext.util;
using form;
using game;
using surface;

namespace main
{
    /// <summary>
    /// ゲームの進行 (GameForm が毎ティック呼ぶ). 時計 (save_.ints[13] 秒, 1 ティック 6 秒) を進め、
    /// 列車を走らせ、着いた客を降ろして歩かせ、運賃・利用料・賃料・給料を帳簿 (BalanceRecordManager) に付けてお金を増減する.
    /// 日が DAYS_PER_MONTH 回変わると月末: 利益を記録し GameForm の月報告を始める. 年末には年間報告を出す.
    /// フィーバー: 客の利用でゲージがたまり、満タンでボタンを押すと FEVER_FRAMES のあいだ客と収入が倍になる.
    /// </summary>
    public class Game
    {
        // 費用の種類 (セール): 0 施設, 1 アイテム, 2 車両, 3 コイン. 季節 s にセールになる種類 (季節 ⇔ 種類は同じ番号)
        public static readonly string[] COST_NAMES = { "施設", "アイテム", "車両", "コイン" };
        /// <summary>
        /// Each entry is used as a cost-type index like COST_NAMES, so values must stay within
        /// 0..3.
        /// </summary>
        public static readonly int[] SALE_SEASON_COST_TYPES = { 0, 1, 2, 3 };

        /// <summary>
        /// The clock in save_.ints[13] counts seconds and wraps at 86400.
        /// </summary>
        public const int DAY_TIME = 24 * 3600;
        /// <summary>
        /// EndDay counts days in save_.ints[11] and calls EndMonth when the count reaches 2, so one
        /// month is two in-game days.
        /// </summary>
        public const int DAYS_PER_MONTH = 2;
        /// <summary>
        /// Arrive spawns only as many Humans as fit under this cap; customers beyond it still pay
        /// fares.
        /// </summary>
        public const int HUMANS_MAX = 80;
        /// <summary>
        /// GetFeverGaugeRate maps the 0..1000 gauge to a percentage: 250 gives 25.
        /// </summary>
        public const int FEVER_GAUGE_MAX = 1000;
        /// <summary>
        /// The number of UpdateFever calls a fever lasts; fever_ counts down from this value.
        /// </summary>
        public const int FEVER_FRAMES = 1800;
        public const int FEVER_KEY = 27;
        /// <summary>
        /// Percentage used by Arrive during a rush or season event; 4 customers become 4*150/100 =
        /// 6.
        /// </summary>
        public const int SEASON_EVENT_RATE = 150;

        /// <summary>
        /// When true, Arrive uses 300 percent instead of SEASON_EVENT_RATE.
        /// </summary>
        public bool seasonEventNumMax_;
        /// <summary>
        /// Lets ChooseCharacter pick the event's character and makes the first spawned customer of
        /// each arrival a VIP.
        /// </summary>
        public bool seasonEventSpecialChara_;
        /// <summary>
        /// Applies the customer multiplier even when no season event is active; it is saved with
        /// the map.
        /// </summary>
        public bool rush_;
        /// <summary>
        /// Percent per cost type; SerializeShare writes these for all maps rather than per map.
        /// </summary>
        public int[] costRates_ = { 100, 100, 100, 100 };

        public long customersTotal_;
        public long salesTotal_;
        public int yearPopulation_;
        /// <summary>
        /// Kept within 0..FEVER_GAUGE_MAX by UpdateFeverGauge.
        /// </summary>
        int feverGauge_;
        /// <summary>
        /// Pending points not yet moved into the gauge; UpdateFeverGauge moves at most 5 per call.
        /// </summary>
        int feverGaugeAdd_;
        /// <summary>
        /// Remaining fever frames; any value above 0 means a fever is active.
        /// </summary>
        int fever_;
        /// <summary>
        /// Next id passed to Human.Init; it is saved so ids keep increasing after a load.
        /// </summary>
        int humanId_;
        /// <summary>
        /// -1 means no event. Otherwise it indexes seasonEventData_ and is set from the event's id_
        /// in EndMonth.
        /// </summary>
        int seasonEvent_ = -1;
        /// <summary>
        /// Only the extra customers gained from the event multiplier; EndMonth reports this number
        /// and then clears it.
        /// </summary>
        int seasonEventCustomers_;
        /// <summary>
        /// Yearly totals reported by EndYear and then cleared.
        /// </summary>
        long yearCustomers_;
        long yearSatisfaction_;
        // 運賃と利用料は円, お金は万: 1 万に満たない分
        long fareYen_;
        long chargeYen_;
        // 月末に出す画面 (季節イベントの成果と選択, 年間報告): 月報告が終わってから出す. 先に出すと GameForm が止まり月報告が進まない
        Vector<SubForm> monthEndForms_ = new Vector<SubForm>();

        /// <summary>
        /// Every Earn and Spend posts to all three ledgers, so each amount counts in the daily,
        /// monthly and yearly totals until each ledger is reset.
        /// </summary>
        static readonly BalanceRecordPeriod[] PERIODS = { BalanceRecordPeriod.Daily, BalanceRecordPeriod.Monthly, BalanceRecordPeriod.Yearly };

        /// <summary>
        /// Fetched on every access rather than cached in a field.
        /// </summary>
        AppData apdat_ {
            get { return AppData.GetInstance(); }
        }

        //---------------------------------- お金と帳簿

        public void Earn(long n, BalanceRecordType type)
        {
            // Zero or negative amounts book nothing and add no fever points; a zero quotient from
            // EarnYen lands here.
            if (n <= 0) {
                return;
            }
            apdat_.AddMoney(n, false);
            salesTotal_ += n;
            foreach (BalanceRecordPeriod p in PERIODS) {
                BalanceRecordManager.GetInstance().AddIncome(p, type, n);
            }
            // Every booked income adds 10 pending points outside a fever, so 100 incomes fill the
            // 1000-point gauge.
            feverGaugeAdd_ += fever_ > 0 ? 0 : 10;
        }

        public void Spend(long n, BalanceRecordType type)
        {
            if (n <= 0) {
                return;
            }
            apdat_.SubMoney(n, false);
            foreach (BalanceRecordPeriod p in PERIODS) {
                BalanceRecordManager.GetInstance().AddExpense(p, type, n);
            }
        }

        /// <summary>施設のゲージから受け取った利用料 (円).</summary>
        public void EarnCharge(int yen)
        {
            // Charges carry their own remainder in chargeYen_, kept apart from fares.
            EarnYen(ref chargeYen_, yen, BalanceRecordType.Facility);
        }

        // 円を万にして入れ、1 万に満たない分は rest に残す
        void EarnYen(ref long rest, long yen, BalanceRecordType type)
        {
            // Example: rest 7000 plus yen 8000 gives 15000; Earn books 1 and rest keeps 5000, so
            // rest always stays in 0..9999.
            rest += yen;
            Earn(rest / 10000, type);
            rest %= 10000;
        }

        public void AddSatisfaction(int n)
        {
            // Accumulates until EndYear reports the total and clears it.
            yearSatisfaction_ += n;
        }

        //---------------------------------- 1 ティック

        public void Update()
        {
            Map map = apdat_.map_;
            // Without a map or save data, the tick does nothing: no clock, trains or customers.
            if (map == null || apdat_.save_ == null) {
                return;
            }
            // Queued forms are pushed only when no game form exists or the monthly report is not
            // showing, and the queue is then emptied so each form is pushed once.
            if (monthEndForms_.Size() > 0 && (apdat_.frmGame_ == null || !apdat_.frmGame_.IsMonthlyReportShow())) {
                foreach (SubForm f in monthEndForms_) {
                    apdat_.Push(f);
                }
                monthEndForms_.RemoveAllElements();
            }
            // The hour is read before the clock moves, so research advances one step each time the
            // hour changes.
            int hour = apdat_.GetHour();
            apdat_.save_.ints[13] += Lib.ConvertFrameToTime(1);
            if (apdat_.GetHour() != hour) {
                ResearchManager.GetInstance().ProgressAllResearches(1);
            }
            if (apdat_.save_.ints[13] >= DAY_TIME) {
                // Subtracting instead of zeroing keeps any seconds past midnight; at most one
                // EndDay runs per tick.
                apdat_.save_.ints[13] -= DAY_TIME;
                EndDay();
            }
            map.Update();
            TrainManager tm = TrainManager.GetInstance();
            tm.Update();
            // Arrivals are read after TrainManager.Update; null slots are skipped.
            foreach (TrainSet t in TrainSetManager.GetInstance().trainSetSlots_) {
                if (t != null && t.arrived_) {
                    Arrive(map, t);
                }
            }
            Vector<Human> humans = map.allHumans_;
            // Iterating backwards lets RemoveElementAt(i) drop a Human without skipping the one
            // that would shift into its place.
            for (int i = humans.Size() - 1; i >= 0; i--) {
                Human h = humans.ElementAt(i);
                h.Update();
                if (h.IsLeft()) {
                    h.ClearScript();
                    humans.RemoveElementAt(i);
                }
            }
            MissionManager.GetInstance().Update();
        }

        /// <summary>列車が着いた: 運賃が入り、降りた客がホームに現れる.</summary>
        void Arrive(Map map, TrainSet t)
        {
            Platform p = map.GetPlatform(t.platformNo_);
            // A platform with no route (-1) gives no fare and no customers.
            if (p == null || p.Route == -1) {
                return;
            }
            RouteData route = apdat_.routeData_[p.Route];
            // Example: getOffNum_ 5 doubles to 10 in a fever; with an event at 150 it becomes 15,
            // and seasonEventCustomers_ gains 5.
            int customers = t.getOffNum_;
            if (fever_ > 0) {
                customers *= 2;
            }
            if (rush_ || seasonEvent_ >= 0) {
                int n = customers * (seasonEventNumMax_ ? 300 : SEASON_EVENT_RATE) / 100;
                if (seasonEvent_ >= 0) {
                    seasonEventCustomers_ += n - customers;
                }
                customers = n;
            }
            if (customers <= 0) {
                return;
            }
            // Uses the integer mean of the route's fare range, then adds the skill-5 percentage:
            // min 150 and max 201 give 175, and with skill 10, 175*110/100 = 192.
            int fare = (route.GetFareMin() + route.GetFareMax()) / 2;
            fare = fare * (100 + ResearchManager.GetInstance().GetSkillValue(5)) / 100;
            // The long cast keeps fare*customers from overflowing int before the yen carry.
            EarnYen(ref fareYen_, (long)fare * customers, BalanceRecordType.Fare);
            customersTotal_ += customers;
            yearCustomers_ += customers;
            // Collects this month's customers for EndMonth's population gain.
            apdat_.save_.ints[26] += customers;
            int[][] rates = map.GetRouteAffinities(t.platformNo_);
            // When the map is already at HUMANS_MAX, room is 0 or less and no one spawns, but
            // fares and counts above were already booked.
            int room = HUMANS_MAX - map.allHumans_.Size();
            for (int i = 0; i < customers && i < room; i++) {
                // Picks a random tile inside the platform rectangle; Max(...,1) keeps the Random
                // argument at least 1 for a zero-size rectangle.
                MapChip chip = map.GetMapChipAt(p.floor_, p.rect_.x + AppData.Random(System.Math.Max(p.rect_.width, 1)), p.rect_.y + AppData.Random(System.Math.Max(p.rect_.height, 1)));
                int chara = ChooseCharacter(rates);
                // A missing tile or no eligible character stops spawning for the rest of this
                // arrival.
                if (chip == null || chara < 0) {
                    break;
                }
                Human h = new Human(map);
                h.Init(humanId_++, chara, chip);
                // Only the first customer spawned in each arrival can become a VIP.
                if (seasonEventSpecialChara_ && seasonEvent_ >= 0 && i == 0) {
                    h.BitOn(Human.FLAG_VIP);
                }
                map.allHumans_.Add(h);
            }
            apdat_.UpdateCharasCurrentNum();
        }

        /// <summary>路線の客層 rates[世代][性別] の重みで客を選ぶ. 季節イベントの特別キャラがいればその人.</summary>
        int ChooseCharacter(int[][] rates)
        {
            Character[] charas = apdat_.characters_;
            // During an event with a special character, the event character is returned directly
            // one time in ten, if its index is valid.
            if (seasonEvent_ >= 0 && seasonEventSpecialChara_) {
                int c = apdat_.seasonEventData_[seasonEvent_].chara_;
                if (c >= 0 && c < charas.Length && AppData.Random(10) == 0) {
                    return c;
                }
            }
            int[] weights = new int[charas.Length];
            int total = 0;
            for (int i = 0; i < charas.Length; i++) {
                Character c = charas[i];
                // Null characters, type 2, and type 1 with state 0 keep weight 0 and can never be
                // picked.
                if (c == null || c.type_ == 2 || (c.type_ == 1 && c.state_ == 0)) {
                    continue;
                }
                // The base weight is 1. When rates has an entry for the character's generation and
                // gender, the weight is max(rate,0)+1, so a negative rate still leaves a chance.
                int w = 1;
                if (rates != null && c.generation_ < rates.Length && rates[c.generation_] != null && c.gender_ < rates[c.generation_].Length) {
                    w = System.Math.Max(rates[c.generation_][c.gender_], 0) + 1;
                }
                // Target customers count twice as often.
                if (apdat_.IsTargetCustomer(c.id_)) {
                    w *= 2;
                }
                weights[i] = w;
                total += w;
            }
            // No eligible character returns -1, and Arrive stops spawning.
            if (total <= 0) {
                return -1;
            }
            // Roulette pick: with weights {0,3,1} and r=3, 3-0=3, 3-3=0, then 0-1=-1, so index 2
            // is chosen.
            int r = AppData.Random(total);
            for (int i = 0; i < weights.Length; i++) {
                r -= weights[i];
                if (r < 0) {
                    return i;
                }
            }
            return -1;
        }

        void EndDay()
        {
            // The daily ledgers restart at the start of each day.
            BalanceRecordManager.GetInstance().ResetIncome(BalanceRecordPeriod.Daily);
            BalanceRecordManager.GetInstance().ResetExpense(BalanceRecordPeriod.Daily);
            apdat_.save_.ints[11]++;
            if (apdat_.frmGame_ != null) {
                // Sets the game form's autoSave_ flag once per day.
                apdat_.frmGame_.autoSave_ = true;
            }
            if (apdat_.save_.ints[11] >= DAYS_PER_MONTH) {
                apdat_.save_.ints[11] = 0;
                EndMonth();
            }
        }

        /// <summary>月末: 賃料と給料, 利益の記録, 人口, 月と季節を進め, 月報告 (年末は年間報告).</summary>
        void EndMonth()
        {
            Map map = apdat_.map_;
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            long rent = 0;
            // Rent is summed over all facilities, then raised by the skill-6 percentage: 200 with
            // skill 10 books 220.
            foreach (Building b in map.facilities_) {
                rent += b.GetRent();
            }
            Earn(rent * (100 + ResearchManager.GetInstance().GetSkillValue(6)) / 100, BalanceRecordType.Tenant);
            // Salaries are booked as a Research expense; a total of 0 books nothing.
            int salary = ResearchManager.GetInstance().TotalSalary();
            Spend(salary, BalanceRecordType.Research);
            // The month is read before it advances, so profit and the report refer to the month
            // that just ended.
            int month = apdat_.save_.ints[10];
            brm.RecordProfit(month);
            // この駅の利益をプロフィールに残す: 他の駅の月報告の駅ごとの利益になる
            apdat_.GetMapLastProfits(apdat_.GetCurrentMapDataId());
            // Divides by 10 before the skill-12 percentage: 1234 customers give 123, and with
            // skill 20, 123*120/100 = 147.
            int population = apdat_.save_.ints[26] / 10 * (100 + ResearchManager.GetInstance().GetSkillValue(12)) / 100;
            apdat_.AddPopulation(population, false);
            apdat_.save_.ints[26] = 0;
            foreach (Building b in map.facilities_) {
                b.ResetVisitorCount();
            }
            // The season is recomputed after the month advances, and map chip resources are
            // swapped only when the season changes.
            int season = apdat_.save_.ints[9];
            apdat_.save_.ints[10] = (month + 1) % 12;
            apdat_.save_.ints[9] = apdat_.GetSeason();
            if (apdat_.save_.ints[9] != season) {
                apdat_.ChangeMapChipResource(apdat_.save_.ints[9]);
            }
            // 終わった季節イベントの成果
            if (seasonEvent_ >= 0) {
                SeasonEventData held = apdat_.seasonEventData_[seasonEvent_];
                // The result form for the finished event is queued rather than pushed, so it
                // appears after the monthly report.
                monthEndForms_.AddElement(SubForm.CreateSeasonEvent(held.id_, held.chara_, seasonEventCustomers_, seasonEventSpecialChara_ ? held.chara_ : -1));
                seasonEventCustomers_ = 0;
            }
            // Starts the event for the new month, or sets -1 when there is none.
            SeasonEventData ev = SeasonEventManager.GetInstance().StartMonth(apdat_.save_.ints[10]);
            seasonEvent_ = ev == null ? -1 : ev.id_;
            if (apdat_.frmGame_ != null) {
                // The report reads the monthly income before the reset below, so these calls must
                // stay ahead of ResetIncome.
                apdat_.frmGame_.SetMonthlyReport((int)brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly), salary, population);
                apdat_.frmGame_.StartMonthlyReport(month);
            }
            // 新しい季節: その季節の見つかったイベントを予約できる
            if (apdat_.save_.ints[9] != season) {
                foreach (SeasonEventData d in apdat_.seasonEventData_) {
                    if (d.state_ == 1 && apdat_.GetSeason(d.month_ + 1) == apdat_.save_.ints[9]) {
                        // At most one selection form is queued, because the loop stops at the
                        // first matching event.
                        monthEndForms_.AddElement(new SubForm(SubForm.TYPE_SEASON_EVENT_SELECT));
                        break;
                    }
                }
            }
            brm.ResetIncome(BalanceRecordPeriod.Monthly);
            brm.ResetExpense(BalanceRecordPeriod.Monthly);
            // The month wraps to 0 after December, so year-end runs after all month-end work.
            if (apdat_.save_.ints[10] == 0) {
                EndYear();
            }
        }

        void EndYear()
        {
            BalanceRecordManager brm = BalanceRecordManager.GetInstance();
            int sales = (int)brm.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly);
            int cost = (int)brm.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly);
            // Result order: sales, cost, profit, customers, population, satisfaction, property.
            int[] results = { sales, cost, sales - cost, (int)yearCustomers_, yearPopulation_, (int)yearSatisfaction_, apdat_.TotalProperty() };
            monthEndForms_.AddElement(SubForm.CreateYearlyReport(results));
            // Each yearly ledger, the profit list and the yearly counters are cleared only after
            // the report values were copied.
            apdat_.AddYear(1);
            brm.ResetIncome(BalanceRecordPeriod.Yearly);
            brm.ResetExpense(BalanceRecordPeriod.Yearly);
            brm.ResetProfits();
            yearCustomers_ = 0;
            yearSatisfaction_ = 0;
            yearPopulation_ = 0;
        }

        //---------------------------------- フィーバー

        public bool IsFever()
        {
            return fever_ > 0;
        }

        public bool IsFeverTimeZone()
        {
            // True only outside a fever with a full gauge; this gates both the button and the key
            // check.
            return fever_ == 0 && feverGauge_ >= FEVER_GAUGE_MAX;
        }

        public bool WillFeverGaugeFull()
        {
            // Counts pending points too, so it can be true before the gauge itself is full.
            return feverGauge_ + feverGaugeAdd_ >= FEVER_GAUGE_MAX;
        }

        public int GetFeverGaugeRate()
        {
            return feverGauge_ * 100 / FEVER_GAUGE_MAX;
        }

        public void AddFeverGaugeByPercentage(int percent)
        {
            // Example: 25 percent adds 250 pending points.
            feverGaugeAdd_ += FEVER_GAUGE_MAX * percent / 100;
        }

        /// <summary>たまった分を少しずつゲージに移す.</summary>
        public void UpdateFeverGauge()
        {
            // Pending points freeze during a fever.
            if (fever_ > 0 || feverGaugeAdd_ <= 0) {
                return;
            }
            // Moves at most 5 per call: 12 pending points arrive as 5, 5 and 2 over three calls.
            int n = System.Math.Min(feverGaugeAdd_, 5);
            feverGaugeAdd_ -= n;
            feverGauge_ = System.Math.Min(feverGauge_ + n, FEVER_GAUGE_MAX);
            if (feverGauge_ >= FEVER_GAUGE_MAX) {
                // Points left over once the gauge is full are discarded.
                feverGaugeAdd_ = 0;
            }
        }

        /// <summary>フィーバー中は残りを減らす. ゲージ満タンでフィーバーボタン (キー 1&lt;&lt;FEVER_KEY) を押すと始まる.</summary>
        public void UpdateFever()
        {
            if (fever_ > 0) {
                // When the countdown reaches 0, the gauge empties and must refill before the next
                // fever.
                if (--fever_ == 0) {
                    feverGauge_ = 0;
                }
                return;
            }
            if (IsFeverTimeZone() && Canvas.GetInstance().CheckKeyPulse(1 << FEVER_KEY)) {
                // The gauge stays full during the fever, but IsFeverTimeZone is false while fever_
                // is above 0.
                fever_ = FEVER_FRAMES;
                ParticleSystem.GetInstance().Emit(GameView.GetInstance().GetGameWidth() / 2, 80, 40);
            }
        }

        public void DrawFeverGauge(Graphics g, int width, int y)
        {
            int x = width - 58;
            // During a fever the bar shows the share of time left; otherwise it shows gauge fill.
            int rate = fever_ > 0 ? fever_ * 100 / FEVER_FRAMES : GetFeverGaugeRateForDraw();
            g.SetColor(AppData.ColorDarkGray);
            g.FillRect(x, y, 52, 6);
            g.SetColor(fever_ > 0 ? AppData.ColorRed : AppData.ColorYellow);
            // The inner bar is 50 px wide at 100 percent, so 40 percent draws 20 px.
            g.FillRect(x + 1, y + 1, 50 * rate / 100, 4);
        }

        int GetFeverGaugeRateForDraw()
        {
            return GetFeverGaugeRate();
        }

        public void DrawFeverButton(Graphics g, int x, int y)
        {
            if (!IsFeverTimeZone()) {
                return;
            }
            // ボタンは x で終わり、右のメールアイコンにかからない
            x -= 50;
            g.SetColor(AppData.ColorRed);
            g.FillRect(x, y, 50, 20);
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString(MyFormBase.LT("フィーバー"), x + 25, y + 10, Graphics.HCENTER | Graphics.VCENTER);
            g.PopFont();
            // Registers touch id 21 with value 0x10000 | FEVER_KEY over the button.
            GameView.AddTouch(g, 21, x, y, 50, 20, 0x10000 | FEVER_KEY);
        }

        public void DrawFeverMeter(Graphics g, int x, int y)
        {
            if (fever_ <= 0) {
                return;
            }
            g.SetColor(AppData.ColorRed);
            // Width is 100 px at a full fever: 900 frames left draws 50 px.
            g.FillRect(x, y, 100 * fever_ / FEVER_FRAMES, 8);
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString(MyFormBase.LT("フィーバー中！"), x + 50, y + 4, Graphics.HCENTER | Graphics.VCENTER);
            g.PopFont();
        }

        //---------------------------------- 保存

        public void Serialize(OutputStream os)
        {
            // The write order must match Deserialize exactly; a new field goes at the end of both.
            StreamUtil.WriteLong(os, customersTotal_);
            StreamUtil.WriteLong(os, salesTotal_);
            StreamUtil.WriteInt(os, feverGauge_);
            StreamUtil.WriteInt(os, feverGaugeAdd_);
            StreamUtil.WriteInt(os, fever_);
            StreamUtil.WriteInt(os, humanId_);
            StreamUtil.WriteInt(os, seasonEvent_);
            StreamUtil.WriteLong(os, yearCustomers_);
            StreamUtil.WriteLong(os, yearSatisfaction_);
            StreamUtil.WriteInt(os, rush_ ? 1 : 0);
            StreamUtil.WriteLong(os, fareYen_);
            StreamUtil.WriteLong(os, chargeYen_);
            StreamUtil.WriteInt(os, yearPopulation_);
        }

        public void Deserialize(InputStream s)
        {
            // An empty stream leaves every field at its default.
            if (s.Available() <= 0) {
                return;
            }
            customersTotal_ = StreamUtil.ReadLong(s);
            salesTotal_ = StreamUtil.ReadLong(s);
            feverGauge_ = StreamUtil.ReadInt(s);
            feverGaugeAdd_ = StreamUtil.ReadInt(s);
            fever_ = StreamUtil.ReadInt(s);
            humanId_ = StreamUtil.ReadInt(s);
            seasonEvent_ = StreamUtil.ReadInt(s);
            yearCustomers_ = StreamUtil.ReadLong(s);
            yearSatisfaction_ = StreamUtil.ReadLong(s);
            rush_ = StreamUtil.ReadInt(s) != 0;
            fareYen_ = StreamUtil.ReadLong(s);
            chargeYen_ = StreamUtil.ReadLong(s);
            yearPopulation_ = StreamUtil.ReadInt(s);
        }

        /// <summary>全マップ共通: 費用の割合.</summary>
        public void SerializeShare(OutputStream os)
        {
            // The length prefix lets DeserializeShare skip extra entries and keep defaults for
            // missing ones.
            StreamUtil.WriteInt(os, costRates_.Length);
            foreach (int r in costRates_) {
                StreamUtil.WriteInt(os, r);
            }
        }

        public void DeserializeShare(InputStream s)
        {
            if (s.Available() <= 0) {
                return;
            }
            int n = StreamUtil.ReadInt(s);
            for (int i = 0; i < n; i++) {
                int r = StreamUtil.ReadInt(s);
                if (i < costRates_.Length) {
                    costRates_[i] = r;
                }
            }
        }
    }
}
