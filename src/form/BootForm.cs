/*
 * Runs the boot screen, which loads the save data and game resources on a worker thread while the
 * main thread animates a scrolling bridge scene with a progress bar. Init loads or creates the
 * system save, loads the loading-screen pack, resets the scene positions and starts a JThread
 * whose body is Run. Run moves state_ from BOOT through LOAD and ends in FINISH, or in ERROR if
 * loading fails. Load fills AppData's resource managers and parses data tables from the asset
 * record. Update and Draw read state_, loadCnt_, loadMax_, e_ and error_, which that worker thread
 * writes. Update steps the animation in fixed 50 ms ticks and hands over to the title form once
 * FINISH has played out.
 */
using System;
using Assets.Scripts.data;
using Assets.Scripts.manager;
using cfg;
using data;
using ext.util;
using java.lang;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.io;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using UnityEngine;
using Canvas = bririlin.unity.ui.Canvas;
using Graphics = bririlin.unity.ui.Graphics;
using ResourceManager = bririlin.unity.ui.ResourceManager;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace form
{
	/// <summary>
	/// Implements JRunnable so the instance itself can be handed to JThread, with Run as the thread
	/// body.
	/// </summary>
	public class BootForm : MyFormBase, JRunnable
	{
		// ----------------------------------------------
		private const int STATE_BOOT = 0;
		/// <summary>
		/// State codes held in state_. Run goes BOOT, then optionally REGIST, then LOAD, and ends
		/// at FINISH or ERROR. ChangeState uses them as indexes into SOFT_LABELS, so they must stay
		/// within 0..4.
		/// </summary>
		private const int STATE_LOAD = 1;
		private const int STATE_REGIST = 2;
		private const int STATE_ERROR = 3;
		private const int STATE_FINISH = 4;

		/// <summary>
		/// One pair of indexes into AppData.softLabels_ per state, used as left and right labels.
		/// Every pair here is zeros, so each state shows the same labels.
		/// </summary>
		private static readonly int[][] SOFT_LABELS = new int[][] { new int[2], new int[2], new int[2], new int[2], new int[2] };

		/// <summary>
		/// Indexes into resLoad_.img and resLoad_.seb, the loading-screen pack read from load.dat.
		/// </summary>
		private const int RESLOAD_IMG_BRIDGE = 1;
		private const int RESLOAD_SEB_BG = 0;
		private const int RESLOAD_SEB_BRIDGE = 1;
		private const int RESLOAD_SEB_GAUGE = 2;
		private const int RESLOAD_SEB_RUNNING_BRIRILIN_KUN = 3;
		private const int RESLOAD_SEB_STR = 4;
		private const int RESLOAD_SEB_TRAIN = 5;
		private const int RESLOAD_SEB_FALLING_BRIRILIN_KUN = 6;
		private const int RESLOAD_SEB_WAIRO_KUN = 7;
		private const int RESLOAD_SEB_KAPPA = 8;
		private const int RESLOAD_SEB_KUMAX = 9;

		// ----------------------------------------------
		private const int WAIT = 4;

		// ----------------------------------------------
		private int state_;

		/// <summary>
		/// Ticks spent in FINISH, capped at 100 and reset by ChangeState. It drives the slowdown,
		/// the downward shift of the scene and the white fade. Update leaves for the title form
		/// once it reaches 40.
		/// </summary>
		private int frame_;
		/// <summary>
		/// Total animation ticks, wrapped before overflow. Sets the background scroll phase and the
		/// spinner character.
		/// </summary>
		private int loop_;
		private int bowWait_;
		/// <summary>
		/// Progress counters shown as a percentage by Draw. Load writes them on the worker thread,
		/// partly through ref parameters.
		/// </summary>
		private int loadMax_;
		private int loadCnt_;

		private byte[] regist_;

		/// <summary>
		/// Message shown by the error dialog; Run sets it just before switching to STATE_ERROR.
		/// </summary>
		private string error_;
		private int wait_;
		/// <summary>
		/// Time base for the fixed-step loop in Update. It only advances by whole 50 ms steps, so
		/// leftover time carries over to the next frame.
		/// </summary>
		private long oldUpdateTime_;
		/// <summary>
		/// Scene positions in pixels, advanced once per tick by _update. Draw adds width - 240 to
		/// the character positions, so the scene is anchored to the right edge.
		/// </summary>
		private int scrollFrame_;
		private int trainX_;
		private int bririlinX_;
		private int wairoX_;
		private int kappaX_;
		private int kumaxX_;

		// インスタンス管理用スレッド
		private JThread th_;
		/// <summary>
		/// Exception kept from a failed load, logged and passed to SpForm.Show from the error path
		/// of Update.
		/// </summary>
		private System.Exception e_;
		/// <summary>
		/// Pack for the loading screen only; Finish disposes it.
		/// </summary>
		private ResourceManager resLoad_;

		/// <summary>
		/// Background image built by SetupBgOffscreen; Finish disposes it.
		/// </summary>
		private Image bgOffscreen_;

		/// <summary>
		/// Name and elapsed-time pairs appended by RecordLoadTime.
		/// </summary>
		private java.util.Vector<string[]> loadElapsedTimeStrs_;

		private bririlin.unity.ad.InterstitialAd interstitial_;

		// ------
		private static data.BaseData[] samples_ = new data.BaseData[] { new ChipModel(), new MapData(), new EventMessage(), new Talk(),
		  new News(), new Manual(), new ItemData(), new Character(), new CharaEventData(), new MailData(), new CarModel(), new EventData(), new RouteData(),
		  new ResearchData(), new AffinityData(), new MapGroup(), new TraderData(), new SkillData(), new RankingData(), new PopEventData(),new MissionData(), new SeasonBonusData(), new SeasonEventData(),
		  new MapTextData(), new TutorialData() };

		/// <summary>
		/// The form starts in STATE_BOOT.
		/// </summary>
		public BootForm():base(STATE_BOOT)
		{
		}
		// ---


		public override bool Init()
		{
			base.Init();
			bool initDefSave = false;
			// DB ファイルがなければデフォのセーブをつくる
			if (!LoadSystem())
			{
				initDefSave = true;
			}
			else
			{
				// Only the successful path needs this call here, because both failure paths of
				// LoadSystem already run UpdateRecordStore.
				UpdateRecordStore();
			}

			// 本番用の課金検証サーバを使うか否か
			system.BririlinService.GetInstance().Init(main.AppData.APPLI_VERSION, "test.server.example", "main.server.example", apdat_.sysSave_.bins[0], 0, MyFormBase.Jp() ? !Config.DEBUG : !MyFormBase.En());
			
			canvas_.SetKeyRepeatInterval(10);
			canvas_.SetKeyDoubleInterval(4);
			// The loading-screen pack must be loaded before the worker thread starts, since Draw
			// reads resLoad_ from the first frame.
			resLoad_ = new ResourceManager(null, null, null, null, null, null, null);
			resLoad_.Load(bririlin.unity.io.Storage.Read(3,false,"load.dat"),3);
			frame_ = 0;
			loop_ = 0;
			bowWait_ = 0;
			loadMax_ = 0;
			loadCnt_ = 0;
			wait_ = 0;
			scrollFrame_ = 0;
			// Starting positions: Bririlin starts 50 px off the left, and the other characters
			// start beyond the right half and move left.
			trainX_ = 26;
			bririlinX_ = -50;
			wairoX_ = 240 + 36;
			kappaX_ = 240 + 164 + 8;
			kumaxX_ = 240 + 225 + 8;
			if (canvas_.GetSurfaceManager() != null)
			{
				canvas_.GetSurfaceManager().CheckScreenRotation(true);
			}
			// Reads the orientation from the save, which is why the save is loaded first.
			app_.SetOrientation(apdat_.sysSave_.ints[9]);
			ChangeState(STATE_BOOT);
			regist_ = null;
			// The thread starts only after state_ is set to BOOT and the counters are reset,
			// because Run branches on state_.
			th_ = new JThread(this);
			th_.Start();
			oldUpdateTime_ = JSystem.CurrentTimeMillis();

			loadElapsedTimeStrs_ = new java.util.Vector<string[]>();

			apdat_.Update24Ad();

            return true;
        }

		/// <summary>
		/// バックグラウンドで使用する画像を作成
		/// </summary>
		private void SetupBgOffscreen()
		{
			// Disposing the previous image before replacing it means at most one offscreen image
			// is held.
			if (bgOffscreen_ != null)
			{
				bgOffscreen_.Dispose();
			}
			int width = 282;
			int height = 480;
			bgOffscreen_ = Image.CreateImage(width, height, Image.Format.RGB24, Image.Filter.Default);
			// Tiles the background sprite once over a fixed 282x480 image.
			Offscreen.Render(bgOffscreen_, delegate(Graphics g, Offscreen offscreen)
			{
				// 背景
				Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG],
					0, 0, width, height);
				return true;
			});
		}

		public override bool Update()
		{
			base.Update();
			if (state_ == STATE_ERROR)
			{
				// Once dialog_ exists, the next pass through here shows SpForm when the bit marked
				// SoftKey2 is set. Otherwise it removes every form.
				if (dialog_ != null)
				{
					if ((canvas_.GetKeypadState() & 0x0800) != 0)
					{// SoftKey2
                        
						AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
						return SpForm.Show(e_);
					}
					return formMan_.RemoveAllForms();
				}

				// The dialog built with SubForm is used only when the common pack resCom_ is
				// loaded. Otherwise a Dialog object shows error_ directly.
				if (apdat_.resCom_ != null)
				{
					dialog_ = SubForm.MakeDialog(error_, "了解", 0, "メッセージ");
					dialog_.SetSoftLabel(dialog_.GetLeftSoftLabel(),
						AppData.softLabels_[0],
						null, null);
					return formMan_.Push(dialog_);
				}
				// For Http error code -1, a type-3 dialog is shown, and a result of 4 opens
				// GameDefines.URL_SITE.
				if (Http.GetErrorCode() == -1)
				{
					Dialog d = new Dialog(3, "ｴﾗｰ");
					d.SetText(error_);
					if (d.Show() == 4)
					{
						Canvas.OpenBrowser(GameDefines.URL_SITE);
					}
				}
				else
				{
					Dialog d = new Dialog(0, "ｴﾗｰ");
					d.SetText(error_);
					d.Show();

					if ((canvas_.GetKeypadState() & 0x0800) != 0)
					{// SoftKey2
						AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");
						return SpForm.Show(e_);
					}
				}
				// Every error path that reaches here ends by clearing all forms.
				return formMan_.RemoveAllForms();
			}


			if (state_ == STATE_FINISH)
			{
				// Leaves on the key pulse or after 40 FINISH ticks, even though the slowdown keeps
				// running toward 100.
				if (canvas_.CheckKeyPulse(1048576) || frame_ >= 40)
				{
					formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
				}
			}
            // FPS設定を120固定にしておく
			formMan_.SetTargetFps(120);
			// Counts whole 50 ms steps since the last base time. For example, 130 ms gives 2
			// steps, and the base moves 100 ms so 30 ms carries over. After a stall longer than 1
			// s, at most 20 steps run; the base has already moved past the rest, so those steps
			// are dropped rather than replayed.
			int loopCount = (int)(JSystem.CurrentTimeMillis() - oldUpdateTime_) / 50;
			oldUpdateTime_ += loopCount * 50;
			if (loopCount > 20)
			{// 1秒以上の遅延
				loopCount = 20;
			}

			for (int i = 0; i < loopCount; i++)
			{
				_update();
			}

			// isSend makes the DoCallAD call happen at most once per form instance.
			if (GameDefines.IsForeign == 1 && !isSend)
			{// 海外用
				TalkingDataGA.DoCallAD(string.Empty);
				isSend = true;
			}
			return true;
		}

		private bool isSend;
		/// <summary>
		/// フレーム毎の処理
		/// </summary>
		/// <returns></returns>
		public bool _update()
		{
			// The modulo wraps loop_ to 0 when it reaches int.MaxValue, so the later % 42 and %
			// ds.Length results never go negative.
			loop_ = (loop_ + 1) % int.MaxValue;

			// Scroll speed in pixels per tick: a constant 6, and in FINISH a value from
			// Graph.Easing between 6 and 1 driven by frame_.
			int spdx = 6;
			if (state_ == STATE_FINISH)
			{
				++frame_;
				if (frame_ > 100)
				{
					frame_ = 100;
				}
				spdx = Graph.Easing(6, 1, 80, frame_, 100);
			}

			resLoad_.seb[RESLOAD_SEB_RUNNING_BRIRILIN_KUN].Frame();

			scrollFrame_ += spdx;
			trainX_ += 7 - spdx;
			wairoX_ -= spdx;
			kappaX_ -= spdx;
			kumaxX_ -= spdx;
			bririlinX_ += spdx;
			// Once the train is 505 px past the game width, it wraps back to x 0.
			if (trainX_ > view_.GetGameWidth() + 405 + 100)
			{
				trainX_ = 0;
			}

			return true;
		}

		public void SmartBeginPaint(Graphics g)
		{
			// Centres a 240-px-high band vertically; for example, a height of 480 puts the origin
			// at y 120.
			g.SetOrigin(0, (view_.GetGameHeight() - 240) / 2);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// Nothing is drawn unless the form is active.
			if (!Active())
			{
				return;
			}


			int width = view_.GetGameWidth();
			int height = view_.GetGameHeight();
			// 背景
			int w = width + 42;
			int h = height;
			// Draws 42 px wider than the screen and offsets by -loop_ % 42, so the tiled
			// background scrolls 1 px per tick and repeats every 42 ticks.
			Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG], -loop_ % 42, 0, w, h);

			SmartBeginPaint(g);

			if (state_ == STATE_FINISH)
			{
				// In FINISH the whole scene slides down one pixel per tick, up to 100.
				g.SetOrigin(g.GetOriginX(), g.GetOriginY() + frame_);
			}

			g.SetSharpnessEnable(true, 1, 48, 48);
			int loadP;
			// Guards the division while loadMax_ is still 0. For example, 9 of 36 gives 25. The
			// result is clamped to 0..100.
			if (loadMax_ == 0)
			{
				loadP = 0;
			}
			else
			{
				loadP = loadCnt_ * 100 / loadMax_;
				loadP = AppData.Clamp(loadP, 0, 100);
			}

			// 車輪君本体
			resLoad_.DrawSeb(g, wairoX_ + width - 240, 131, RESLOAD_SEB_WAIRO_KUN);
			// ブリッジ背景
			int scrollx = scrollFrame_ % width;
			// The bridge strip wraps horizontally. Source columns from scrollx to the right edge
			// are drawn at x 0, and the first scrollx columns are drawn after them, at width -
			// scrollx.
			Image imgBridge = resLoad_.img[RESLOAD_IMG_BRIDGE];
			g.DrawImage(imgBridge, 0, 0,
				scrollx, 16, width - scrollx, 16 + 188);
			g.DrawImage(imgBridge, width - scrollx, 0,
				0, 16, scrollx, 16 + 188);

			// 電車
			for (int i = 2; i >= 0; i--)
			{
				// Three cars 120 px apart, drawn rear first so the front car at trainX_ ends up on
				// top.
				resLoad_.DrawSebAnchor(g,
						trainX_ - i * 120,
						99,
						RESLOAD_SEB_TRAIN, 68);				
			}

			// 季路君本体
			resLoad_.DrawSeb(g, bririlinX_ + width - 240, 100, RESLOAD_SEB_RUNNING_BRIRILIN_KUN);
			// 窓ブチ
			g.DrawImage(imgBridge, 0, 16 + 70,
				scrollx, 0, width - scrollx, 13);
			// The window-frame strip uses the same wrap and is drawn after the train and Bririlin,
			// so it overlaps them.
			g.DrawImage(imgBridge, width - scrollx, 16 + 70,
				0, 0, scrollx, 13);

			// カッパ
			resLoad_.DrawSeb(g, kappaX_ + width - 240, 192, RESLOAD_SEB_KAPPA);
			// クマックス
			resLoad_.DrawSeb(g, kumaxX_ + width - 240, 147, RESLOAD_SEB_KUMAX);

			// プログレスバー					     
			if (state_ != STATE_FINISH)
			{
				// The title, gauge and spinner are hidden once FINISH starts.
				resLoad_.DrawSebAnchor(g, width / 2, 3, RESLOAD_SEB_STR, 0, 2);

				apdat_.DrawHorizontalMeter(g, resLoad_, RESLOAD_SEB_GAUGE,
					(width - 94) / 2, 171, loadP);

				// The waiting text shows only when save int 32 is 0. Its spinner cycles through
				// eight characters, one per tick.
				if (apdat_.sysSave_.ints[32] == 0)
				{
					string[] ds = new string[] { "―", "＼", "｜", "／", "―", "＼", "｜", "／" };
					g.PushFont(10);

					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(LT("しばらくお待ちください") + " " + ds[loop_ % ds.Length],
						     width / 2, 189, AppData.ColorBlack, 2);

					g.PopFont();
				}
			}

			// 版権表示
			g.SetOrigin(0, 0);

			resLoad_.DrawSebAnchor(g, width / 2, height - 23, RESLOAD_SEB_STR, 1, 2);

			g.SetSharpnessEnable(false);

			if (state_ == STATE_FINISH)
			{
				// The white overlay's alpha comes from Graph.Easing between 0 and 255 over frame_,
				// fading the scene out.
				int color = Graph.Easing(0, 255, 40, frame_, -100);
				Lib.FillAlpha(g, Lib.WHITE, 0, 0, width, height, color);
			}


			DrawLoadTime(g);




			surface.GameView.AddTouch (2);


		}

		private void Load()
		{
			// 36 is the 11 resource ids in v plus the 25 tables in samples_.
			// ThreadLoadResource.Load gets both counters by ref and can change them.
			loadMax_ = 36;
			loadCnt_ = 0;

			System.Diagnostics.Stopwatch s = System.Diagnostics.Stopwatch.StartNew();

			// Each row passes a resource id and a second value to ThreadLoadResource.Init. Every
			// id here must also have a case in both delegates below.
			int[][] v = new int[][] { 
				new int[] { 3, 512 }, 
				new int[] { 5, 512 },
				new int[] { 9, 512 },
				new int[] { 4, -1 },
				new int[] { 18, -1 },
				new int[] { 6, -1 },
				new int[] { 7, -1 },
				new int[] { 8, -1 },
				new int[] { 19, -1 },							 
				new int[] { 14, -1 },
				new int[] { 2, -1 },
			};
            // 読み込み
            ThreadLoadResource.Init(v, null, null);
			// Getter used by ThreadLoadResource to reach the current manager for an id; unknown
			// ids give null.
			ThreadLoadResource.RegistGetFunc(delegate(int rsId)
			{
				switch (rsId)
				{
					case 3:
						return apdat_.resCom_;
					case 5:
						return apdat_.resBody_;
					case 9:
						return apdat_.resGame_;
					case 4:
						return apdat_.resChip_;
					case 18:
						return apdat_.resCom2_;
					case 6:
						return apdat_.resHead_;
					case 7:
						return apdat_.resTrain_;
					case 8:
						return apdat_.resFukidashi_;
					case 19:
						return apdat_.resGame2_;
					case 14:
						return apdat_.resGadget_;
					case 2:
						return apdat_.resSound_;
					default:
						return null;
				}
			});
			// Setter that stores each loaded manager in AppData. An unknown id throws, which makes
			// the load fail.
			ThreadLoadResource.RegistSetFunc(delegate(int rsId, ResourceManager res)
			{
				switch (rsId)
				{
					case 3:
						apdat_.resCom_ = res;
						break;
					case 5:
						apdat_.resBody_ = res;
						break;
					case 9:
						apdat_.resGame_ = res;
						break;
					case 4:
						apdat_.resChip_ = res;
						break;
					case 18:
						apdat_.resCom2_ = res;
						break;
					case 6:
						apdat_.resHead_ = res;
						break;
					case 7:
						apdat_.resTrain_ = res;
						break;
					case 8:
						apdat_.resFukidashi_ = res;
						break;
					case 19:
						apdat_.resGame2_ = res;
						break;
					case 14:
						apdat_.resGadget_ = res;
						break;
					case 2:
						apdat_.resSound_ = res;
						break;
					default:
						throw new System.Exception("未対応のリソース ID : " + rsId);
				}
			});
			// 音ロードして、不要な音削って、ループ設定して、サウンドタイプ再設定
            ThreadLoadResource.RegistLoadSound(2, delegate(ResourceManager res)
            {
                // The sound pack is read from RSFILENAMESS[1][2] into the manager for id 2.
                res.Load(AppData.RSFILENAMESS[1][2], 3);
                for (int i = 0; i < AppData.SE.Length; i++)
                {// 不要な効果音は削除
                    // Effects whose usage is 1 are disposed and their slots set to null, which is
                    // why the later loop checks for null.
                    if (AppData.SE_USAGES[i] == 1)
                    {
                        res.sound[AppData.SE[i]].Dispose();
                        res.sound[AppData.SE[i]] = null;
                    }
                }
                for (int i = 0; i < AppData.BGM.Length; i++)
                {
                    res.sound[AppData.BGM[i]].SetSoundType(0);
                    // Every BGM gets sound type 0. BGM id 4 gets SetLoop(0) and the rest get
                    // SetLoop(-1).
                    if (AppData.BGM[i] == 4)
                    {
                        res.sound[AppData.BGM[i]].SetLoop(0);
                    }
                    else
                    {
                        res.sound[AppData.BGM[i]].SetLoop(-1);
                    }
                }
                for (int i = 0; i < AppData.SE.Length; i++)
                {
                    if (res.sound[AppData.SE[i]] != null)
                    {
                        // Effects that were kept get sound type 1.
                        res.sound[AppData.SE[i]].SetSoundType(1);
                    }
                }
            });

            // The byte array returned by the loader replaces save bin 12 and is saved, so the next
            // boot passes it back in.
            byte[] b = ThreadLoadResource.Load(apdat_.sysSave_.bins[12], ref loadCnt_, ref loadMax_);
            apdat_.sysSave_.bins[12] = b;
            apdat_.SaveSystem(); // リソース読み込みできたらセーブ更新する

            s.Stop();
            bririlin.unity.util.Log.Info(s.ElapsedMilliseconds + "ms", null);

            Lib.AddLifeImage(apdat_.resCom_);
			// スクリプト読み込み
			// アセットファイル読み込み
			RecordStore r = RecordStore.OpenRecordStore(1);
			// The assets come from record 0 of record store 1 and are read as a jar archive.
			byte[] assetData = r.ReadRecord(0);
			r.CloseRecordStore();
			JarInflater jar = null;
			int loadId = -1;
			int loadLine = -1;
			try
			{
				jar = new JarInflater(assetData);
				assetData = null;
				// scr.inf names one file per table, and scrs[i] must line up with samples_[i] and
				// with the switch case i.
				string[] scrs = StringUtil.LoadStringArray(jar, "scr.inf", true);
				for (int i = 0; i < samples_.Length; i++)
				{
					// loadId and loadLine record the table and line for the error log in the
					// catch.
					loadId = i;
					loadCnt_++;
					string[] sa = StringUtil.LoadStringArray(jar, scrs[i], true);
					BaseData[] dataArray = null;
					// Each case creates an array with one slot per line and assigns it to the
					// matching AppData field. dataArray aliases that array, so the loop below
					// fills AppData in place.
					switch (i)
					{
						case 0:
							dataArray = apdat_.chipModels_ = new data.ChipModel[sa.Length];
							break;
						case 1:
							dataArray = apdat_.mapList_ = new data.MapData[sa.Length];
							break;
						case 2:
							dataArray = apdat_.eventMsgs_ = new data.EventMessage[sa.Length];
							break;
						case 3:
							dataArray = apdat_.talks_ = new data.Talk[sa.Length];
							break;
						case 4:
							dataArray = apdat_.news_ = new data.News[sa.Length];
							break;
						case 5:
							dataArray = apdat_.manuals_ = new data.Manual[sa.Length];
							break;
						case 6:
							dataArray = apdat_.itemData_ = new data.ItemData[sa.Length];
							break;
						case 7:
							dataArray = apdat_.characters_ = new data.Character[sa.Length];
							break;
						case 8:
							dataArray = apdat_.charaEventData_ = new data.CharaEventData[sa.Length];
							break;
						case 9:
							dataArray = apdat_.mailData_ = new data.MailData[sa.Length];
							break;
						case 10:
							dataArray = apdat_.carModels_ = new data.CarModel[sa.Length];
							break;
						case 11:
							dataArray = apdat_.eventData_ = new data.EventData[sa.Length];
							break;
						case 12:
							dataArray = apdat_.routeData_ = new data.RouteData[sa.Length];
							break;
						case 13:
							dataArray = apdat_.researchData_ = new data.ResearchData[sa.Length];
							break;
						case 14:
							dataArray = apdat_.affinityData_ = new data.AffinityData[sa.Length];
							break;
						case 15:
							dataArray = apdat_.mapGroup_ = new data.MapGroup[sa.Length];
							break;
						case 16:
							dataArray = apdat_.traders_ = new data.TraderData[sa.Length];
							break;
						case 17:
							dataArray = apdat_.skillData_ = new data.SkillData[sa.Length];
							break;
						case 18:
							dataArray = apdat_.rankingData_ = new data.RankingData[sa.Length];
							break;
						case 19:
							dataArray = apdat_.popEventData_ = new data.PopEventData[sa.Length];
							break;
						case 20:
							dataArray = apdat_.missionData_ = new data.MissionData[sa.Length];
							break;
						case 21:
							dataArray = apdat_.seasonBonusData_ = new data.SeasonBonusData[sa.Length];
							break;
						case 22:
							dataArray = apdat_.seasonEventData_ = new data.SeasonEventData[sa.Length];
							break;
						case 23:
							dataArray = apdat_.mapTextData_ = new data.MapTextData[sa.Length];
							break;
						case 24:
							dataArray = apdat_.tutorialData_ = new data.TutorialData[sa.Length];
							break;
					}
					for (int m = 0; m < sa.Length; m++)
					{
						// テーブルにデータをセットします。
						loadLine = m;

						if (En())
						{
							sa[m] = sa[m].Replace("\\u00E9", "é");
						}

						// A new object of the sample's type parses one line. The line is then
						// dropped to free memory while loading continues.
						dataArray[m] = CreateInstance(samples_[i]);
						dataArray[m].Load(new StringArrayStream(sa[m]));
						sa[m] = null;
					}
					// After filling, the chip and event arrays are replaced by what AdjustDataList
					// returns.
					if (samples_[i] is ChipModel)
					{// チップ
						apdat_.chipModels_ = apdat_.AdjustDataList(apdat_.chipModels_, 0) as ChipModel[];
					}
					else if (samples_[i] is EventData)
					{// イベント
						apdat_.eventData_ = apdat_.AdjustDataList(apdat_.eventData_, 1) as EventData[];
					}
					// Finds the special chip ids. For each chip only the first matching test
					// counts; for example, a type-11 chip with flag 64 only becomes hideChip_. A
					// later chip that matches the same kind overwrites an earlier one.
					if (samples_[i] is ChipModel)
					{
						apdat_.hideChip_ = -1;
						apdat_.wildChip_ = -1;
						apdat_.expandableChip_ = -1;
						apdat_.floorChip_ = -1;
						apdat_.atriumChip_ = -1;
						apdat_.destructChip_ = -1;
						foreach (ChipModel m in apdat_.chipModels_)
						{
							if (m == null)
							{
								continue;
							}
							else if (m.type_ == 11)
							{
								apdat_.hideChip_ = m.id_;
							}
							else if (m.Check(64))
							{
								apdat_.wildChip_ = m.id_;
							}
							else if (m.Check(128))
							{
								apdat_.expandableChip_ = m.id_;
							}
							else if (m.type_ == 7)
							{
								apdat_.floorChip_ = m.id_;
							}
							else if (m.Check(16384))
							{
								apdat_.atriumChip_ = m.id_;
							}
							else if (m.Check(32768))
							{
								apdat_.destructChip_ = m.id_;
							}
						}
						// Each missing chip kind is defaulted to 0.
						if (apdat_.hideChip_ == -1)
						{
							apdat_.hideChip_ = 0;
							Log.Println("[BootForm.Load] 未開拓床チップが見つかりません。");
						}
						if (apdat_.wildChip_ == -1)
						{
							apdat_.wildChip_ = 0;
							Log.Println("[BootForm.Load] 未開拓チップが見つかりません。");
						}
						if (apdat_.expandableChip_ == -1)
						{
							apdat_.expandableChip_ = 0;
							Log.Println("[BootForm.Load] 拡張可能チップが見つかりません。");
						}
						if (apdat_.floorChip_ == -1)
						{
							apdat_.floorChip_ = 0;
							Log.Println("[BootForm.Load] 床チップが見つかりません。");
						}
						if (apdat_.atriumChip_ == -1)
						{
							apdat_.atriumChip_ = 0;
							Log.Println("[BootForm.Load] 吹き抜けチップが見つかりません。");
						}
						if (apdat_.destructChip_ == -1)
						{
							apdat_.destructChip_ = 0;
							Log.Println("[BootForm.Load] 撤去チップが見つかりません。");
						}
					}
					sa = null;
				}
				// For each chip index, lists the ids of affinity entries whose chipModel1_ is that
				// chip's id, and gives null slots an empty array. Both tables were loaded earlier
				// in the loop. v2 is reused and cleared for each chip.
				java.util.Vector<int> v2 = new java.util.Vector<int>();
				apdat_.affinityTable_ = new int[apdat_.chipModels_.Length][];
				for (int i = 0; i < apdat_.affinityTable_.Length; i++)
				{
					ChipModel cm = apdat_.chipModels_[i];
					if (cm == null)
					{
						apdat_.affinityTable_[i] = new int[0];
					}
					else
					{
						v2.RemoveAllElements();
						foreach (AffinityData ad in apdat_.affinityData_)
						{
							if (ad.chipModel1_ == cm.id_)
							{
								v2.Add(ad.id_);
							}
						}
						apdat_.affinityTable_[i] = v2.ToArray();
					}
				}
			}
			catch (System.Exception e)
			{
				// Logs which table and line failed, then rethrows so Run switches to STATE_ERROR.
				// The finally block closes the jar on both paths.
				if (Config.PRINT)
				{
					Lib.Log("xls load err : " + loadId + " line = " + loadLine);
				}
				throw e;
			}
			finally
			{
				if (jar != null)
				{
					jar.Close();
					jar = null;
				}
			}




			// Pictographs refer to sprites in resCom_ and resCom2_, so this must follow the
			// resource load.
			Graphics.SetAutoTextLayout(true);
			// TextLayoutにピクトグラム登録
			TextLayout.AddPictograph("lamp", apdat_.resCom_.seb[50], 0, 1, 0, 0, 0);
			TextLayout.AddPictograph("money", apdat_.resCom_.seb[34], 0, 0, 0, -1, 2);
			TextLayout.AddPictograph("coin", apdat_.resCom_.seb[55], 0, 0, 0, -2, 0);

			TextLayout.AddPictograph("man", apdat_.resCom_.seb[26], 12, 0, -1, 1, 0);

			TextLayout.AddPictograph("help_00", apdat_.resCom2_.seb[142], 0, 0, 0, 0, 0);
			TextLayout.AddPictograph("help_01", apdat_.resCom2_.seb[142], 1, 0, 0, 0, 0);

			// Attribute keys 1 through 6 map to frames 0 through 5 of common sprite 56.
			for (int i = 1; i < 7; i++)
			{
			    TextLayout.AddPictograph(AppData.ATTRIBUTE_PIC_KEYS[i], apdat_.resCom_.seb[56], i - 1, 1, 0, 0, 2);
			}

			Image.SetSourceImageValidateFrames(10);

			// Unloading unused assets is posted to the UI thread rather than run on this worker
			// thread.
			IApplication.GetCurrentApp().RunOnUiThread(delegate()
			{
				Lib.UnloadUnusedAssets();
			}, false);
			
            Lib.GC();
		}

        /// <summary>
        /// データのインスタンスを作成します。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static BaseData CreateInstance(BaseData type)
		{
			// Needs a parameterless constructor on each data type; samples_ only supply the type.
			return (BaseData)System.Activator.CreateInstance(type.GetType());
		}

		/// <summary>
		/// コマンド復帰の時に呼ばれる。
		/// </summary>
		/// <returns></returns>
		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		/// <summary>
		/// コマンド終了の時に呼ばれる。
		/// </summary>
		/// <returns></returns>
		public override bool Finish()
		{
			base.Finish();
			if (resLoad_ != null)
			{
				// Fields are set to null after disposal, so a later Finish skips them.
				resLoad_.Dispose();
				resLoad_ = null;
			}
			if (bgOffscreen_ != null)
			{
				bgOffscreen_.Dispose();
				bgOffscreen_ = null;
			}
			return true;
		}

		private void ChangeState(int state)
		{
			// Sets the labels for the new state and restarts frame_. This is also called from the
			// worker thread.
			int[] soft = SOFT_LABELS[state];
			SetSoftLabel(AppData.softLabels_[soft[0]], AppData.softLabels_[soft[1]], null, null);
			state_ = state;

			frame_ = 0;
		}


		/// <summary>
		/// セーブファイルを読んで初期化します。
		/// </summary>
		/// <returns></returns>
		private bool LoadSystem()
		{
			// Returns true only when the normal save loads. If that load reports false, InitApp
			// builds a fresh store. If it throws, three backups are tried in order: record (0,
			// 22), the sys preference, then record (0, 11). If none works, a default save is
			// written. Every path except the first returns false.
			try
			{
				if (!apdat_.LoadSystem(null))
				{
                    InitApp();
					return false;
				}
				return true;
			}
			catch (System.Exception)
			{
                UpdateRecordStore();
                bool exist = false;
				for (int i = 0; i < 3; i++)
				{
					try
					{
						byte[] dat = null;
						if (i == 0)
						{
							dat = RecordStore.ReadRecord(0, 22);
						}
						if (i == 1)
						{
							dat = BririlinPlugin.GetPreference("sys");
						}
						if (i == 2)
						{
							dat = RecordStore.ReadRecord(0, 11);
						}
						if (dat == null || dat.Length == 0)
						{
							continue;
						}
						// Parsing with the default property layout checks a backup before it is
						// applied. A throw skips to the next source.
						new Property(AppData.defSysSaveP_, AppData.defSysSaveI_, AppData.defSysSaveL_, AppData.defSysSaveS_, AppData.defSysSaveB_).Load(dat);
						apdat_.LoadSystem(dat);
						// A backup that was accepted is copied to record 0, slot 0.
						RecordStore.WriteRecord(0, 0, dat);
						exist = true;
						break;
					}
					catch (System.Exception)
					{
					}
				}
				if (!exist)
				{
					apdat_.InitSystemSaveData();
					apdat_.SaveSystem();
				}
			}
			return false;
		}

		/// <summary>
		/// アプリからの初回の起動時
		/// </summary>
		private void InitApp()
		{
			// Creates the store, adds the records, then writes the default save in that order.
			RecordStore.CreateRecordStore();
			Assets.Scripts.data.MonkeyForBanhao.IsCreateRecordStoreOK = true;
			UpdateRecordStore();
			apdat_.InitSystemSaveData();
			apdat_.SaveSystem();
		}

		/// <summary>
		/// DB ファイルので使用領域が足りていない場合、レコードを追加
		/// </summary>
		private void UpdateRecordStore()
		{
			// DB ファイルので使用領域が足りていない場合、レコードを追加
			RecordStore r = null;
			try
			{
				// The layout is 33 records: a 4096-byte record followed by ten 512 KiB records,
				// repeated three times. Only indexes at or past the current count are added. For
				// example, a store with 12 records gains indexes 12 to 32, and existing records
				// are left unchanged.
				r = RecordStore.OpenRecordStore(0);
				List<int> recSizeTmp = new List<int>();
				recSizeTmp.Add(4096);
				for (int i = 0; i < 10; ++i)
				{
					recSizeTmp.Add(512 * 1024);
				}
				recSizeTmp.Add(4096);
				for (int i = 0; i < 10; ++i)
				{
					recSizeTmp.Add(512 * 1024);
				}
				recSizeTmp.Add(4096);
				for (int i = 0; i < 10; ++i)
				{
					recSizeTmp.Add(512 * 1024);
				}

				for (int i = 0; i < recSizeTmp.Count; ++i)
				{
					if (i >= r.GetNumRecords())
					{
						r.AddRecord(recSizeTmp[i]);
						Log.Println("レコード追加 ID : " + i);
					}
				}

				if (Config.PRINT)
				{
					// Free bytes minus the record-info overhead, shown as kb with two decimals.
					// For example, 1536 bytes prints 1.50kb.
					int avI = r.GetSizeAvailable() - RecordStore.GetRecordInfoSize();
					Log.Info("セーブデータ領域:" + avI + "byte (" + avI / 1024 + "." + (avI % 1024 * 100 / 1024).ToString("D2") + "kb)", null);
				}
			}
			finally
			{
				if (r != null)
				{
					r.CloseRecordStore();
					r = null;
				}
			}
		}

		/// <summary>
		/// 起動時の処理
		/// </summary>
		public void Run()
		{
			// Worker-thread body that runs the whole boot sequence in one pass.
			loadMax_ = 0;
			loadCnt_ = 0;
			try
			{
				if (state_ == STATE_BOOT)
				{
					// The stored app version is raised to the current one, never lowered.
					if (apdat_.sysSave_.ints[0] < main.AppData.APPLI_VERSION)
					{
						apdat_.sysSave_.ints[0] = main.AppData.APPLI_VERSION;
						apdat_.SaveSystem();
					}

					// サーバの時刻を取得
					apdat_.FetchServerTime(Config.DEBUG ? "test.server.example" : "main.server.example");
					// Counter in save int 5 drops by one on every boot and is saved. REGIST is
					// chosen when it reaches 0 or less, REGIST_ENABLE is set and this is not the
					// trial version.
					apdat_.sysSave_.ints[5]--;
					apdat_.SaveSystem();
					if (Config.TRIAL_VERSION)
					{// 体験版
						ChangeState(STATE_LOAD);
					}
					else
					{
						bool meta = apdat_.sysSave_.ints[5] <= 0 && Config.REGIST_ENABLE;
                        if (meta)
						{
							ChangeState(STATE_REGIST);
						}
						else
						{
							ChangeState(STATE_LOAD);
						}
					}
				}

				// REGIST moves straight on to LOAD in this same pass.
				if (state_ == STATE_REGIST)
				{
					try
					{
						ChangeState(STATE_LOAD);
					}
					catch (System.Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
					}
				}
				if (state_ == STATE_LOAD)
				{
					try
					{
						// アプリケーションのリソースを読み込み
						Load();
						apdat_.SaveSystem();
					}
					catch (System.Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
						e_ = e;
						error_ = "読み込みに失敗しました。";
						// 壊れているファイルをダウンロードし直してみる
						try
						{
							apdat_.ResourceReDownload();
						}
						catch (System.Exception ex)
						{
							if (Config.PRINT)
							{
								Log.Info(ex);
							}
						}
						ChangeState(STATE_ERROR);
						return;
					}
				}
				try
				{
					// If no forms remain, Run stops without reaching FINISH.
					if (formMan_.GetFormsNum() == 0)
					{
						return;
					}
				}
				catch (System.Exception e)
				{
					if (Config.PRINT)
					{
						Log.Info(e);
					}
					e_ = e;
					error_ = Http.GetErrorText();
					ChangeState(STATE_ERROR);
					return;
				}

				if (apdat_.IsRentalHighspeedMode())
				{
					apdat_.ReturnHighspeedMode();
				}
				ChangeState(STATE_FINISH);
			}
			finally
			{
				// th_ is cleared on every exit from the boot sequence.
				th_ = null;
			}


			// The site lookup starts on its own thread, and only after the sequence finishes
			// normally.
			JThread th = new JThread(getSelfSite);
			th.Start();
		}


		/// <summary>
		/// 设置中文社区网址
		/// </summary>
		public void getSelfSite()
		{
			int gameId = GameDefines.GAME_ID;
			try
			{
				// Sends the game id and channel id as query parameters. A null response ends
				// quietly, and any exception is logged as a warning.
				string param_channel = "&channel=" + ThirdPartyPlatform.ChannelId;

				byte[] data = Http.Connect(MyConfig.URL_GETSELFSITE + "pid=" + gameId + param_channel, null, false);

				if (data == null)
				{
					return;
				}

				string info = Encoding.UTF8.GetString(data);

				// The response is a list of entries separated by @, each with fields separated by
				// ~. Text with ~ but no @ is handled as a single entry.
				if (info.Contains('@'))
				{
					string[] d = info.Split('@');

					foreach (string f in d)
					{
						getInfo(f);
					}
				}
				else if (info.Contains('~'))
				{
					getInfo(info);
				}
			}
			catch (System.Exception e)
			{
				Debug.LogWarning(e);
			}
		}

		private void getInfo(string info)
		{
			// Field 0 must parse as an integer, or the exception reaches getSelfSite. When field 1
			// is "1", field 2 becomes the site URL. Each entry overwrites siteArr, so the last
			// entry with flag "1" sets the URL.
			GameDefines.siteArr = info.Split('~');

			int pid = Convert.ToInt32(GameDefines.siteArr[0]);
            if (GameDefines.siteArr[1].Equals("1"))
            {
                GameDefines.ButtonsURL_SeltSite = GameDefines.siteArr[2];
            }
        }

		private void RecordLoadTime(int res, long startTimeMs)
		{
			// Names the timing row with the resource's file name from RSFILENAMESS[1].
			string name = AppData.RSFILENAMESS[1][res];
			long diffTimeMs = JSystem.CurrentTimeMillis() - startTimeMs;
			loadElapsedTimeStrs_.Add(new string[] { name, diffTimeMs + "ms" });
		}

		private void DrawLoadTime(Graphics g)
		{
			if (Config.DEBUG)
			{
			}
		}
	}
}
