/*
 * Drives several screens of the SubForm class: train and town development lists with their
 * confirmation screens, target customer selection, a timed camera move, a car picture book and a
 * balance report. Each screen has Init, Update and Draw methods. Update returns true to keep
 * running, or the result of Push or Pop when it navigates. A dialog opened by a screen is kept in
 * dialog_. The next Update clears dialog_ before acting on its result_, so each result is handled
 * only once. Development screens use page_ 0 for ary1_ and page_ 1 for ary2_, and rebuild
 * scrollList_ whenever the page changes.
 */
using data;
using ext.util;
using game;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using main;
using java.io;
using java.lang;
using java.util;

namespace form
{
public partial class SubForm : MyFormBase, JRunnable {
	/// <summary>
	/// Per-frame handler for the train development list. It first consumes any pending dialog, then
	/// advances the animation and the list. It then reacts to at most one input per frame, checked
	/// in the order FIRE, LK, RK, soft label 3.
	/// </summary>
	private bool UpdateTrainDevelop()
	{
		if (dialog_ != null) {
			SubForm dialog = dialog_;
			dialog_ = null;
			// Only the unlock dialog confirmed with result 0 calls UnlockResearch; any other
			// dialog or result is dropped here.
			if (dialog.dialogId_ == DLGID_INVEST_UNLOCK
						&& dialog.result_ == 0) {
				UnlockResearch();
			}
		}
		
		apdat_.resCom_.seb[65].Frame();
		scrollList_.Update(true);
		
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) // OK
		{
			if (page_ == 0)
			{
				// With an empty available list, FIRE is ignored and the screen keeps running.
				if (ary1_.IsEmpty()) return true;
				ResearchData research = ary1_.ElementAt(select_) as ResearchData;
				return Push(CreateTrainDevelopConfirm(value1_, research));
			}
			else
			{
				if (!ary2_.IsEmpty())
				{
					// Keeps the index inside ary2_. For example, with 3 entries and select_ 3,
					// select_ becomes 2.
					if (select_ >= ary2_.Size()) {
						select_ = ary2_.Size() - 1;
					}
					ResearchData research = ary2_.ElementAt(select_) as ResearchData;
					dialog_ = MakeInvestUnlockDialog(research);
					// The id lets the dialog check at the top of the next Update recognise this
					// dialog.
					dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
					Push(dialog_);
				}
			}
		}
		else
		if (canvas_.CheckKeyPulse(33554432)) // LK
		{
			// Switching page resets the selection and resizes the list to the new page's vector,
			// so later ElementAt calls index that vector.
			page_ = 0;
			select_ = 0;
			scrollList_.SetElementsNum(ary1_.Size());
			scrollList_.SetElementsMaxNum(ary1_.Size());
			scrollList_.ResetScroll();
		}
		else
		if (canvas_.CheckKeyPulse(67108864)) // RK
		{
			page_ = 1;
			select_ = 0;
			scrollList_.SetElementsNum(ary2_.Size());
			scrollList_.SetElementsMaxNum(ary2_.Size());
			scrollList_.ResetScroll();
		}
		else
		if (apdat_.IsPushSoftLabel(3))
		{
			return Pop();
		}
		
		return true;
	}
	
	/// <summary>
	/// Draws the window, then either the list or an empty-state balloon, then the two tab buttons.
	/// The tab for the current page_ is passed as active.
	/// </summary>
	private void DrawTrainDevelop( Graphics g )
	{
		int ax,ay;
		
		DrawWindow(g, "車両の開発" );
		
		// リスト
		if (page_ == 0 && ary1_.IsEmpty())
		{
			DrawNoInvestFukidashi(g, 8, 106);
		}
		else
		{
			ax = 8;
			ay = 39;
			DrawScrollList(g, ax, ay);
		}
		
		// ボタン
		ax = 15;
		ay = 241;
		DrawInvestButton(g, "実施可能", ax, ay, page_ == 0, 7, 65561);
		// The badge sits 4 px up and left of the first button and always shows the size of ary1_,
		// whichever page is open.
		apdat_.DrawNumberCircle(g, ax - 4, ay - 4, ary1_.Size(), 100);
		
		DrawInvestButton(g, "条件を見る", ax + 109, ay, page_ == 1, 7, 65562);
		
		if (page_ == 1) {
			// The origin is pushed to (0, 0) and the balloon is centred using the view_ size. For
			// a game width of 240, the 202-px balloon starts at x = 19 and sits 19 px above the
			// bottom.
			g.PushOrigin(0, 0);
			
			g.PushFont(10);
			
			DrawAssistFukidashi(g,INVEST_CHECK_TIMING_TEXT, (view_.GetGameWidth()-202)/2,view_.GetGameHeight()-19,202,17,34,-4);
			
			g.PopFont();
			
			g.PopOrigin();
		}
	}
	
	/// <summary>
	/// The researcher index goes into value1_ and the chosen entry into research_; the confirm
	/// screen's Update and Draw read both fields.
	/// </summary>
	public static SubForm CreateTrainDevelopConfirm(int researcherIndex, ResearchData research) {
		SubForm form = new SubForm(TYPE_TRAIN_DEVELOP_CONFIRM);
		form.value1_ = researcherIndex;
		form.research_ = research;
		return form;
	}
	
	private void InitTrainDevelopConfirm() {
		
	}
	
	/// <summary>
	/// FIRE opens a two-button dialog. Result 0 pays and starts the research. Result 1 first needs
	/// 5 coins, then pays, starts the research and completes it at once.
	/// </summary>
	private bool UpdateTrainDevelopConfirm()
	{
		if (dialog_ != null) {
			SubForm dialog = dialog_;
			dialog_ = null;
			if (dialog.result_ == 0) {
				// Everything after payment runs inside the PayCost callback, so navigation and
				// starting the research happen only when that callback is invoked.
				apdat_.PayCost(research_.cost_, research_.currency_,
						(bool paid) => {
						// BackTo runs before Push, so the message box opens above the research
						// screen rather than above this one.
						BackTo(TYPE_RESEARCH);
						game.ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
						apdat_.ExecEvent(120);
						Push(CreateMessageBox(TRAIN_DEVELOP_START_MESSAGE));
				}, BalanceRecordType.Research);
				return true;
			}
			else
			if (dialog.result_ == 1) {
				// Coins are checked here but subtracted inside the callback. If there are too few,
				// ExecNotEnoughEvent(2) runs and the screen stays open.
				if (apdat_.CheckCoin(5)) {
					apdat_.PayCost(research_.cost_, research_.currency_,
							(bool paid) => {
							BackTo(TYPE_RESEARCH);
							apdat_.SubCoin(5);
							game.ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
							// Calling CompleteResearch straight after StartResearch makes the
							// instant-finish path.
							game.ResearchManager.GetInstance().CompleteResearch(value1_);
							apdat_.ExecEvent(21);
							apdat_.ExecEvent(120);
							Push(CreateMessageBox(TRAIN_DEVELOP_START_MESSAGE));
					}, BalanceRecordType.Research);
					
				}
				else {
					apdat_.ExecNotEnoughEvent(2);
				}
				return true;
			}
		}
		
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) // OK
		{
			// The message has three lines: heading, research name and comma-formatted cost. The
			// button labels are tab-separated, and the second one embeds the same 5 that CheckCoin
			// tests.
			dialog_ = MakeDialog(4,
					LT("新しい車両") + "\n" +
					research_.name_ + "\n" +
					LT("費用 <pic=lamp><0>", Comma(research_.cost_)),
					LT("決定")+"\t[c"+5+"]"+LT("すぐ完成"),
					0, "確認");
			return Push(dialog_);
		}
		else
		if (apdat_.IsPushSoftLabel(3))
		{
			return Pop();
		}
		
		return true;
	}
	
	private void DrawTrainDevelopConfirm( Graphics g )
	{
		int ax,ay;
		
		DrawWindow(g, "車両の開発", 1);
		
		// 発見した車両
		ax = 6;
		ay = 32;
		Lib.FillBox(g, ax, ay, 224, 177,new int[]{Color(197,197,197), AppData.ColorWhite});
		
		int x1 = ax + 3;
		int y1 = ay + 4;
		g.SetColor(222,222,222);
		g.DrawRect2(x1, y1, 218, 38);
		
		g.SetColor(AppData.ColorBlack);
		
		g.DrawString(LT("#<0>",research_.number_), x1 + 15, y1 + 4);
		g.DrawString(research_.name_, x1 + 109, y1 + 4, 2);
		
		g.SetColor(AppData.ColorGray);
		g.DrawString(LT("所要:<0>", LT("<0>時間", research_.periodHour_)), x1 + 9, y1 + 23);
		
		// The cost is drawn in colour 26 when CheckPoint accepts it and in colour 112 otherwise.
		int costColor = apdat_.CheckPoint(research_.cost_) ? 26 : 112;
		int w = apdat_.DrawNumImage(g, Comma(research_.cost_), costColor, x1+206, y1+23, 4, false, 100);
		// DrawNumImage returns the drawn width, so the icon lands w + 2 px left of x1 + 206. For
		// example, w = 30 puts it at x1 + 174.
		DrawCurrencyIcon(g, research_.currency_, x1+206-w-2, y1+22, 4);
		
		int x = ax + 2;
		int y = ay + 44;
		Lib.FillGradationRect2(g, x, y, 220, 87,
				Color(0xA1, 0xB4, 0xD5),
				Color(0xBE, 0xD7, 0xFF),
				Color(0x77, 0xAB, 0xFF));
		
		// The clip is inset 1 px inside the gradient panel so the car cannot draw past it; PopClip
		// restores the previous clip.
		g.ClipRect(x+1, y+1, 218, 85, true);
		// The model is looked up by dataId_ and reused below for the parameter box.
		CarModel model = apdat_.carModels_[research_.dataId_];
		apdat_.DrawCar(g, x + 140, y + 84, model.seb_, 2, model, 100);
		g.PopClip();
		
		apdat_.DrawChara(g, x + 18, y + 83,
				38, loopCounter_, 34, 100);
		apdat_.DrawChara(g, x + 203, y + 83,
				39, loopCounter_, 34, 100);
		
		int x2 = ax + 38;
		int y2 = ay + 133;
		Lib.FillBox(g, x2, y2, 147, 41, new int[] { Color(189, 189, 189), Color(231, 231, 231) });
		DrawCarParams(g, x2 + 2, y2 + 3, model, 0);
		
		// 決定
		ax = 71;
		ay = 212;
		DrawButton(g, "決定", ax, ay, 94, 3, 0,null);
	}
	
	public static SubForm CreateTownDevelop(int researcherIndex) {
		SubForm form = new SubForm(TYPE_TOWN_DEVELOP);
		form.value1_ = researcherIndex;
		return form;
	}
	
	/// <summary>
	/// Loads the unlocked and locked lists and the term texts for category 2. The list is sized for
	/// the current page_: 3 rows in 101 px on page 0, 5 rows in 184 px on page 1. These match the
	/// values UpdateTownDevelop sets on page switches.
	/// </summary>
	private void InitTownDevelop()
	{
		ResearchManager core = ResearchManager.GetInstance();
		
		ary1_ = (Vector)core.GetUnlockedResearchList(2);
		ary2_ = (Vector)core.GetLockedResearchList(2);
		textTables_ = core.MakeTermTexts(2);
		
		// Using page_ here lets a re-run of Init keep the open page.
		int size = page_ == 0 ? ary1_.Size() : ary2_.Size();
		
		int listHeight = page_ == 0 ? 3 : 5;
		int listY2 = page_ == 0 ? 101 : 184;
		scrollList_ = new ScrollList(1, listHeight, size, size, 36, 
					1, 131072, 0, true);
		scrollList_.SetElementSize(216, 36);
		scrollList_.SetListAreaHeightMax(listY2);
		ScrollListElementRender = TownDevelopListBoxRender;
		
		apdat_.ExecEvent(59);
	}
	
	/// <summary>
	/// Same flow as UpdateTrainDevelop. Page switches also change the list height, because page 0
	/// shares the screen with the town status panel.
	/// </summary>
	private bool UpdateTownDevelop()
	{
		if (dialog_ != null) {
			SubForm dialog = dialog_;
			dialog_ = null;
			if (dialog.dialogId_ == DLGID_INVEST_UNLOCK
						&& dialog.result_ == 0) {
				UnlockResearch();
			}
		}
		
		apdat_.resCom_.seb[65].Frame();
		scrollList_.Update(true);
		
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) // OK
		{
			if (page_ == 0)
			{
				if (ary1_.IsEmpty()) return true;
				ResearchData research = ary1_.ElementAt(select_) as ResearchData;
				return Push(CreateTownDevelopConfirm(value1_, research));
			}
			else
			{
				if (!ary2_.IsEmpty())
				{
					if (select_ >= ary2_.Size()) {
						select_ = ary2_.Size() - 1;
					}
						
					ResearchData research = ary2_.ElementAt(select_) as ResearchData;
					dialog_ = MakeInvestUnlockDialog(research);
					dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
					Push(dialog_);
				}
			}
		}
		else
		if (canvas_.CheckKeyPulse(33554432)) // LK
		{
			page_ = 0;
			select_ = 0;
			scrollList_.SetElementsNum(ary1_.Size());
			scrollList_.SetElementsMaxNum(ary1_.Size());
			scrollList_.ResetScroll();
			scrollList_.SetHeight(3);
			scrollList_.SetListAreaHeightMax(101);
		}
		else
		if (canvas_.CheckKeyPulse(67108864)) // RK
		{
			page_ = 1;
			select_ = 0;
			scrollList_.SetElementsNum(ary2_.Size());
			scrollList_.SetElementsMaxNum(ary2_.Size());
			scrollList_.ResetScroll();
			scrollList_.SetHeight(5);
			scrollList_.SetListAreaHeightMax(184);
		}
		else
		if (apdat_.IsPushSoftLabel(3))
		{
			return Pop();
		}
		
		return true;
	}
	
	/// <summary>
	/// Draws the map name and level on every page. The status panel appears only on page 0. The
	/// list starts at y 135 on page 0 and at y 49 on page 1.
	/// </summary>
	private void DrawTownDevelop( Graphics g )
	{
		int ax,ay;
		
		DrawWindow(g, "周辺の開発" );
		
		// 現在の状態
		g.SetColor(AppData.ColorBlack);
		
		game.Map map = apdat_.maps_[ 0 ];
		MapData mapData = map.GetMapData();
		g.DrawString(mapData.name_, 10, 31);
		g.DrawString(LT("Lv<0>",apdat_.save_.ints[22]), 96, 31);
		
		if (page_ == 0) {
			ax = 8;
			ay = 48;
			apdat_.resCom2_.DrawSebImg(g, ax, ay, 90, mapData.imgId_, 0, -1);
			
			
			var isJp = Jp();
			
			// The label column is wider in Japanese, but the right edge stays the same: 8 + 52 +
			// 165 and 8 + 42 + 175 both give 225.
			int w = isJp ? 165 : 175;
			int x = ax + (isJp ? 52 : 42);
			int y = ay + 1;
			Lib.FillBox(g, x, y, w, 67, new int[] { Color(0xFF, 0xFF, 0xFF, 0x80), Color(0x80, 0x80, 0x80, 0x80)});
			
			// Row 1 has an empty label because it shows the population meter instead.
			var labels = new string[]{"人口","","路線","特産"};
			g.PushFont(isJp ? 12 : 10);
			g.SetColor(AppData.ColorWhite);
			
			for (var i = 0; i < labels.Length; i ++) {
				var nx = x + 17;
				// Rows are 16 px apart, so row 3 is drawn at y + 51.
				var ny = y + 3 + i * 16;
			
				g.DrawString(LF(", +17, , 2"), labels[i], nx, ny, 2);
				
				if (i == 0) {
					g.DrawString(LT("<0>人",Comma(apdat_.save_.ints[18])), nx + 76, ny, 2);
				}
				else 
				if (i == 1) {
					apdat_.DrawHorizontalMeter(g, 100, nx-12, ny, apdat_.GetPopulationRate());
					if (isJp) {
						apdat_.resCom_.DrawSeb(g, nx + 95, ny + 2, 84);
					}
					
					g.PushFont(10);
					g.DrawString(LF(", -14"),
						LT("<0>人",apdat_.GetPopulationToTownLevelUp()),
						nx + 96 + 14, ny+2);
					g.PopFont();
				}
				else 
				if (i == 2) {
					g.DrawString(LT("<0>路線",apdat_.map_.GetRoutesNum()), nx + 76, ny, 2);
				}
				else 
				if (i == 3) {
					// Attributes 1 to 6 are drawn 17 px apart. In Japanese, j = 1 starts at nx +
					// 27 and j = 6 at nx + 112.
					for (var j = 1; j < 7; j ++) {
						DrawAttributeIcon(g, j, nx + (isJp ? 76 : 100) - 49 + (j - 1) * 17, ny-1);
						apdat_.DrawNumImage(g, apdat_.map_.GetAttributeValue(j), 77, nx + (isJp ? 76 : 100) - 48 + 15 + (j - 1) * 17, ny-1 + 9, 4, false, 100);
					}
				}
			}
			
			g.PopFont();
		}
		
		// リスト
		if (page_ == 0 && ary1_.IsEmpty())
		{
			DrawNoInvestFukidashi(g, 8, 165);
		}
		else
		{
			ax = 8;
			ay = 135;
			if (page_ == 1) {
				ay = 49;
			}
			DrawScrollList(g, ax, ay);
		}
		
		// 解放リスト
		ax = 15;
		ay = 241;
		DrawInvestButton(g, "実施可能", ax, ay, page_ == 0, 7, 65561);
		apdat_.DrawNumberCircle(g, ax - 4, ay - 4, ary1_.Size(), 100);
		
		// 開発リスト
		DrawInvestButton(g, "条件を見る", ax + 109, ay, page_ == 1, 7, 65562);
		
		if (page_ == 1) {
			g.PushOrigin(0, 0);
			
			g.PushFont(10);
			
			DrawAssistFukidashi(g,INVEST_CHECK_TIMING_TEXT, (view_.GetGameWidth()-202)/2,view_.GetGameHeight()-19,202,17,34,-4);
			
			g.PopFont();
			
			g.PopOrigin();
		}
	}
	
	public static SubForm CreateTownDevelopConfirm(int researcherIndex, ResearchData research) {
		SubForm form = new SubForm(TYPE_TOWN_DEVELOP_CONFIRM);
		form.value1_ = researcherIndex;
		form.research_ = research;
		return form;
	}
	
	/// <summary>
	/// Pairs four effect labels with bonusValues_ indices 0, 2, 6 and 3. A label whose bonus is 0
	/// or less is set to null rather than removed, so the others keep their slots in the 2×2 grid
	/// drawn by DrawTownDevelopConfirm.
	/// </summary>
	private void InitTownDevelopConfirm() {
		textAry_ = new string[]{"財産UP","新しいお客発見","人口UP","路線ﾎﾟｲﾝﾄUP"};
		
		int[] ary = new int[]{
				research_.bonusValues_[0],
				research_.bonusValues_[2],
				research_.bonusValues_[6],
				research_.bonusValues_[3]};
		
		for (int i = 0; i < ary.Length; i ++) {
			if (ary[i] <= 0) {
				textAry_[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Same payment and instant-finish flow as the train confirm screen. The cost text uses YEN
	/// formatting and the start message is the town one.
	/// </summary>
	private bool UpdateTownDevelopConfirm()
	{
		if (dialog_ != null) {
			SubForm dialog = dialog_;
			dialog_ = null;
			if (dialog.result_ == 0) {
				apdat_.PayCost(research_.cost_, research_.currency_, (bool paid) => {
					BackTo(TYPE_RESEARCH);
					game.ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
					apdat_.ExecEvent(120);
					Push(CreateMessageBox(TOWN_DEVELOP_START_MESSAGE));
				}, BalanceRecordType.Research);
				return true;
			}
			else
			if (dialog.result_ == 1) {
				if (apdat_.CheckCoin(5)) {
					apdat_.PayCost(research_.cost_, research_.currency_, (bool paid) => {
						BackTo(TYPE_RESEARCH);
						apdat_.SubCoin(5);
						game.ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
						game.ResearchManager.GetInstance().CompleteResearch(value1_);
						apdat_.ExecEvent(21);
						apdat_.ExecEvent(120);
						Push(CreateMessageBox(TOWN_DEVELOP_START_MESSAGE));
					}, BalanceRecordType.Research);
				}
				else {
					apdat_.ExecNotEnoughEvent(2);
				}
				return true;
			}
		}
		
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) // OK
		{
			game.Map map = apdat_.maps_[ 0 ];
			MapData mapData = map.GetMapData();
			
			dialog_ = MakeDialog(4,
					LT("<0>の周辺", mapData.name_) + "\n" +
					research_.name_ + "\n" +
					LT("費用") + " <pic=money>" + YEN("万", research_.cost_),
					LT("決定")+"\t[c"+5+"]"+LT("すぐ完成"),
					0, "確認");
			return Push(dialog_);
		}
		else
		if (apdat_.IsPushSoftLabel(3))
		{
			return Pop();
		}
		
		return true;
	}
	
	private void DrawTownDevelopConfirm( Graphics g )
	{
		int ax,ay;
		
		DrawWindow(g, "周辺の開発");
		
		// 現在の状態
		g.SetColor(AppData.ColorBlack);
		
		g.DrawString(apdat_.map_.GetMapData().name_, 10, 31);
		g.DrawString(LT("Lv<0>",apdat_.save_.ints[22]), 96 + 26, 31, 4);
		apdat_.DrawHorizontalMeter(g, 100, 96 + 28, 31, apdat_.GetPopulationRate());
		
		ax = 6;
		ay = 46;
		Lib.FillBox(g, ax, ay, 224, 161, new int[]{Color(197,197,197), AppData.ColorWhite});
		
		DrawTownDevelopBox(g, ax+4, ay+3, research_, false);
		
		int x1 = ax+4;
		int y1 = ay+43;
		
		g.SetColor(200,200,200);
		g.DrawRect2(x1, y1, 216, 78);
		
		g.PushFont(10);
		
		TextLayout.Draw(g, research_.text_, x1+4, y1, 208, 78, AppData.ColorLightGray, 4, 34 );
		
		int x2 = ax+4;
		int y2 = ay+125;
		for (int i = 0; i < textAry_.Length; i ++) {
			// Two columns, 108 px apart, and rows 18 px apart. For example, i = 3 is drawn at (x2
			// + 108, y2 + 18).
			int x3 = x2 + (i % 2) * 108;
			int y3 = y2 + (i / 2) * 18;
			DrawTownDevelopEffectBox(g, x3, y3, textAry_[i]);
		}
		g.PopFont();
		
		// 決定
		ax = 71;
		ay = 211;
		DrawButton(g, "決定", ax, ay, 94, 5, 65556, 
		                       TouchOption.Create().Margin(10, 10, 10, 10));
	}
	
	/// <summary>
	/// Six target slots are shown in 2 columns by 3 rows, with no scroll bar. Event 108 fires at
	/// most once, because the loop breaks at the first assigned target that is level locked.
	/// array1_ holds the recommended ids, and bool1_ records whether the current targets already
	/// match them.
	/// </summary>
	private void InitTargetCustomerSelect()
	{
		scrollList_ = new ScrollList(2, 3, 6, 6, 56, 
				0, 131072, 0, true);
		scrollList_.SetElementSize(109, 56);
		scrollList_.SetDrawsScrollBar(false);
		
		ScrollListElementRender = DrawTargetCustomerSelectListRender;
		
		apdat_.ExecEvent(64);
		for (int i = 0; i < 6; i ++) {
			int targetCustomerId = apdat_.GetTargetCustomerId(i);
			if (targetCustomerId != -1) {
				data.Character target = apdat_.characters_[targetCustomerId];
				if (target.IsLevelLocked()) {
					apdat_.ExecEvent(108);
					break;
				}
			}
		}
		
		
		array1_ = apdat_.MakeRecommendedTargetCustomerIds();
		bool1_ = apdat_.CompareTargetCustomerIds(array1_);
		
		// processStep_ 0 accepts input; 1 plays the auto-assign animation in
		// UpdateTargetCustomerSelect.
		processStep_ = 0;
	}
	
	private bool UpdateTargetCustomerSelect()
	{
		apdat_.resCom_.seb[65].Frame();
		
		if (dialog_ != null) {
			SubForm dialog = dialog_;
			dialog_ = null;
			// A type 19 dialog confirmed with 0 opens the customer list straight away. A type 20
			// dialog returning an id attaches it to the selected slot and rechecks the match with
			// array1_.
			if (dialog.type_ == 19) {
				if (dialog.result_ == 0) {
					dialog_ = CreateCustomerList(1);
					return Push(dialog_);
				}
			}
			else
			if (dialog.type_ == 20) {
				if (dialog.result_ != -1) {
					apdat_.AttachTargetCustomer(dialog.result_, select_);
					bool1_ = apdat_.CompareTargetCustomerIds(array1_);
				}
			}
			else
			if (dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK
						&& dialog.result_ == 0) {
				int targetCustomerId = apdat_.GetTargetCustomerId(select_);
				if (targetCustomerId != -1) {
					UnlockCharaLevel(targetCustomerId, true, null);
				}
			}
		}
		
		// While the animation runs, input is skipped. Slot i is assigned when frame2_ equals 5 +
		// 2i, so slot 0 at 5 and slot 5 at 15. With 6 ids the animation ends once frame2_ passes
		// 24.
		if (processStep_ == 1) {
			var length = 4 * array1_.Length;
			for (var i = 0; i < array1_.Length; i ++) {
				var k = frame2_ - i * 2;
				if (k == 5) {
					var targetCustomerId = array1_[ i ];
					apdat_.AttachTargetCustomer(targetCustomerId, i);
				}
			}
			frame2_ ++;
			if (frame2_ > length) {
				processStep_ = 0;
				// Restores the soft labels that were cleared when the animation started.
				SetSoftLabel(18, 3, -1, -1);
			}
			
			return true;
		}
		
		// The modulo wraps frame_ to 0 instead of overflowing past int.MaxValue.
		frame_ = (frame_ + 1) % int.MaxValue;
		
		int oldSelect = scrollList_.Update(true);
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) // OK
		{
			// FIRE on an empty slot opens the customer list; on a filled slot it opens that
			// customer's info.
			int targetCustomerId = apdat_.GetTargetCustomerId(select_);
			if (targetCustomerId == -1) {
				dialog_ = CreateCustomerList(1);
				return Push(dialog_);
			}
			else {
				data.Character target = apdat_.characters_[targetCustomerId];
				dialog_ = CreateCustomerInfo(target, 1);
				return Push(dialog_);
			}
		}
		else
		if (canvas_.CheckKeyPulse(33554432)) // LK
		{
			int targetCustomerId = apdat_.GetTargetCustomerId(select_);
			if (targetCustomerId != -1) {
				dialog_ = MakeCharaLevelUnlockDialog(targetCustomerId);
				return Push(dialog_);
			}
		}
		else
		if (canvas_.CheckKeyPulse(67108864)) { // RK
			// When the targets already match the recommendation, event 126 runs and nothing is
			// paid. Otherwise 5 is paid in currency 0, and the callback starts the animation.
			if (bool1_) {
				apdat_.ExecEvent(126);
				return true;
			}
			else {
				apdat_.PayCost(5, 0, (bool paid) => {
					apdat_.ExecEvent(125);
					bool1_ = true;
					loopCounter_ = 10;
					frame2_ = 0;
					processStep_ = 1;
					SetSoftLabel(0, 0, -1, -1);
				});
				return true;
			}
		}
		else
		if (apdat_.IsPushSoftLabel(18)) {
			apdat_.DetachTargetCustomer(select_);
			bool1_ = apdat_.CompareTargetCustomerIds(array1_);
		}
		else
		if (apdat_.IsPushSoftLabel(3)) {
			// Saves before leaving only when sysSave_.ints[36] is 0.
			if (apdat_.sysSave_.ints[36] == 0) {
				apdat_.OnSaveGame(true);
			}
			return Pop();
		}
		
		return true;
	}
	
	private void DrawTargetCustomerSelect( Graphics g )
	{
		int ax,ay;
		
		DrawWindow(g, "動向調査ターゲット");
		
		ax = 6;
		ay = 27;
		
		g.PushFont(10);
		apdat_.DrawFukidashi(g,
				"設定したターゲットの心をつかみやすくなります。\n" +
				"さらにレベルが上昇するようになります。",
				AppData.ColorBlack, ax, ay, 222, 31, 201, 34, false, 0);
		g.PopFont();
		
		apdat_.DrawChara(g, ax + 209, ay + 47,
					39, loopCounter_, 28, 100);
		
		ax = 9;
		ay = 67;
		DrawScrollList(g, ax, ay);
		
		ax = (winW_ - 94) / 2;
		ay = 241;
		DrawTargetCustomerAutoSelectButton(g, ax, ay);
		// Darkens the auto-select button while the targets match the recommendation.
		if (bool1_)
		{
			Lib.FillAlpha(g, Lib.BLACK, ax,ay,94,24);
		}
		
	}
	
	/// <summary>
	/// Takes an array holding x at index 0 and y at index 1.
	/// </summary>
	public static SubForm CreateCameraMove(int[] cursorTargetPos, CameraMovedMethod cameraMovedMethod = null) {
		return CreateCameraMove(cursorTargetPos[0], cursorTargetPos[1], cameraMovedMethod);
	}
	
	public static SubForm CreateCameraMove(int cursorTargetX, int cursorTargetY, CameraMovedMethod cameraMovedMethod = null) {
		SubForm form = new SubForm(TYPE_CAMERA_MOVE);
		form.value1_ = cursorTargetX;
		form.value2_ = cursorTargetY;
		form.OnCameraMoved = cameraMovedMethod;
		return form;
	}
	
	private void InitCameraMove()
	{
		apdat_.frmGame_.shouldDraw_ = true;
	}
	
	/// <summary>
	/// Each frame turns off the game blur and eases the cursor from save_.ints[1] and [2] toward
	/// value1_ and value2_ over 15 frames. On the 16th call it stops forced drawing, runs
	/// OnCameraMoved if it is set, and pops.
	/// </summary>
	private bool UpdateCameraMove()
	{
		apdat_.frmGame_.blur_.enabled = false;
		
		frame_ ++;
		if (frame_ > 15) {
			apdat_.frmGame_.shouldDraw_ = false;
			
			if (OnCameraMoved != null) {
				OnCameraMoved();
			}
			
			return Pop();
		}
		
		var x = apdat_.save_.ints[1];
		var y = apdat_.save_.ints[2];
		x = Graph.Easing(x, value1_, 15, frame_, 80);
		y = Graph.Easing(y, value2_, 15, frame_, 80);
		
		apdat_.frmGame_.SetCursor(x, y);
		return true;
	}
	
	private void DrawCameraMove( Graphics g )
	{
	}
	
	/// <summary>
	/// Sorts models into 8 vectors by type_, skipping the dummy id and models in state 0. value1_
	/// counts every model in state 1, and value2_ is the count from TrainManager. The list is first
	/// sized for page 0.
	/// </summary>
	private void InitCarPictureBook()
	{
		aryList_ = Lib.CreateVectorArray(8);
		foreach (CarModel model in apdat_.carModels_) {
			if ((model.id_ == CarModel.IdDummy) || (model.state_ == 0)) {
				continue;
			}
			aryList_[model.type_].Add(model);
		}
		
		pagesNum_ = aryList_.Length;
		
		// 発見済
		value1_ = 0;
		foreach (CarModel model in apdat_.carModels_) {
			if (model.state_ == 1) {
				value1_ ++;
			}
		}
		
		// 全車両の走行済...
		value2_ = TrainManager.GetInstance().CountRunningCarTypes();
		
		int size = aryList_[0].Size();
		scrollList_ = new ScrollList(1, 3, size, size, 59, 
				0, 131072, 0, true);
		scrollList_.SetElementSize(220, 59);
		scrollList_.SetScrollBarOffset(2);
		ScrollListElementRender = CarPictureBookListRender;
		
		apdat_.ExecEvent(71);
	}
	
	private bool UpdateCarPictureBook()
	{
		apdat_.resCom_.seb[65].Frame();
		
		scrollList_.Update(true);
		
		bool reset = false;
		if (canvas_.CheckKeyRepeat(MyKey.RIGHT)) { // RIGHT
			page_ = (page_ + 1) % pagesNum_;
			reset = true;
		}
		else
		if (canvas_.CheckKeyRepeat(MyKey.LEFT)) { // LEFT
			// Adding pagesNum_ before the modulo wraps backwards: from page 0, LEFT gives (0 - 1 +
			// 8) % 8 = 7.
			page_ = (page_ - 1 + pagesNum_) % pagesNum_;
			reset = true;
		}
		
		if (reset) {
			scrollList_.SetElementsNum(aryList_[page_].Size());
			scrollList_.SetElementsMaxNum(aryList_[page_].Size());
			scrollList_.ResetScroll();
		}
		
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		
		return true;
	}
	
	/// <summary>
	/// The title shows the page as, for example, 3/8, and the heading is the type name for page_.
	/// </summary>
	private void DrawCarPictureBook( Graphics g )
	{
		DrawWindow(g, LT("車両一覧") + " " + (page_ + 1) + "/" + pagesNum_, 0);
		
		DrawArrowLR(g, 14, 122+56, 18, 16, 16, 18, 0);
		
		g.SetColor(AppData.ColorBlack);
		g.DrawString(CarModel.TYPE_NAMES[page_], winW_ / 2, 31, 2);
		
		if (aryList_[page_].IsEmpty())
		{
			DrawAssistFukidashi(g, "まだ発見されていません…", 40, 57+56, 164, 24, 34, 0);
		}
		else
		{
			DrawScrollList(g, 5, 46);
		}
		
		g.PushFont(10);
		
		g.SetColor(AppData.ColorBlack);
		g.DrawString(LF(", -20"), "発見", 66, 227);
		g.DrawString(LT("", value1_), 93, 227);
		g.DrawString("運行", 121, 227);
		g.DrawString(LF(", +40"), LT("",value2_), 148, 227);
		
		g.PopFont();
	}
	
	/// <summary>
	/// Builds one page per period, excluding the first entry of PERIOD_NAMES. The array is indexed
	/// [period][0 income, 1 expense][record type]. The last record-type slot holds each side's
	/// subtotal, and longArray1_ holds each period's total.
	/// </summary>
	private void InitBalanceReport()
	{
		int size = PERIOD_NAMES.Length - 1;
		int incomeAndExpenseNum = 2;
		int contentsNum = BALANCE_RECORD_NAMES.Length;
		
		BalanceRecordManager core = BalanceRecordManager.GetInstance();
		
		longTripleArray_ = Lib.CreateLongTripleArray(size, incomeAndExpenseNum, contentsNum, 0);
		for (int i = 0; i < size; i ++) {
			for (int j = 0; j < (contentsNum - 1); j ++) {
				// The cast binds before the addition, so index i reads period value i + 1; for
				// example, i = 0 reads period 1.
				longTripleArray_[i][0][j] = core.GetIncome((BalanceRecordPeriod) i + 1, (BalanceRecordType) j);
				longTripleArray_[i][1][j] = core.GetExpense((BalanceRecordPeriod) i + 1, (BalanceRecordType) j);
			}
		}
		
		int contentIndex = contentsNum - 1;
		for (int j = 0; j < size; j ++) {
			longTripleArray_[j][0][contentIndex] = core.ComputeIncomeSubtotal((BalanceRecordPeriod) j + 1);
			longTripleArray_[j][1][contentIndex] = core.ComputeExpenseSubtotal((BalanceRecordPeriod) j + 1);
		}
		
		longArray1_ = new long[size];
		for (int j = 0; j < size; j ++) {
			longArray1_[j] = core.ComputeTotal((BalanceRecordPeriod) j + 1);
		}
		
		pagesNum_ = size;
		
		apdat_.ExecEvent(73);
	}
	
	private bool UpdateBalanceReport()
	{
		// RIGHT and LEFT cycle through the period pages with wraparound, as in the car picture
		// book.
		if (canvas_.CheckKeyRepeat(MyKey.RIGHT)) {
			page_ = (page_ + 1) % pagesNum_;
		}
		else
		if (canvas_.CheckKeyRepeat(MyKey.LEFT)) {
			page_ = (page_ - 1 + pagesNum_) % pagesNum_;
		}
		
		if (apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		
		return true;
	}
}
}
