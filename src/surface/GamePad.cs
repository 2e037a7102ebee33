/*
 * Draws an on-screen pad in the band around the game view and turns touches on it into key
 * presses, mode switches and debug actions. Load fills the shared image array from a jar. Every
 * draw then cuts button pictures out of those images through the TEXTURES rows, scaled by the
 * ratio of each image's real width to its IMAGE_WIDTH entry. On each frame Draw lays out buttons
 * for the current mode and calls AddTouch, which both paints a button and registers its hit
 * rectangle, sized from the COMPONENTS margins. OnTouchEvent then receives events for those
 * rectangles by id and acts on the canvas, the form manager or this object's own toggles, which
 * the next Draw reads back.
 */
namespace surface {
	using System;
	using System.IO;
	using System.Collections.Generic;

	using bririlin.unity;
	using bririlin.unity.ui;
	using bririlin.unity.form;
	using bririlin.unity.surface;
	using bririlin.unity.util;
	using bririlin.common.cfg;

	using form;
	using java.lang;
	using main;

	/// <summary>
	/// ゲームパッドサーフェス.<br/>
	/// </summary>
	public class GamePad : SurfaceBase {

		// --------------------------------------------------------------------
		// 定数

		/// <summary>
		/// baseオブジェクトのテクスチャ。<br/>
		/// </summary>
		internal const int TEX_BG_HIDE1 = 0;
		/// <summary>
		/// Texture ids index TEXTURES. The COMPONENTS columns C_TEX, C_TEX_ON and C_TEX_HIDE hold
		/// these ids for a button's normal, pressed and disabled pictures.
		/// </summary>
		internal const int TEX_BG_HIDE2_TOP = 1;
		internal const int TEX_BG_HIDE2_BOTTOM = 2;
		internal const int TEX_BUTTON = 3;
		internal const int TEX_BUTTON_L = 4;
		internal const int TEX_BUTTON_H = 5;
		internal const int TEX_SBUTTON = 6;
		internal const int TEX_SBUTTON_L = 7;
		internal const int TEX_SBUTTON_H = 8;
		internal const int TEX_BRIRILIN1 = 9;
		internal const int TEX_BRIRILIN2 = 10;
		internal const int TEX_COPYLIGHT = 11;
		internal const int TEX_COPYLIGHT_EN = 12;
		internal const int TEX_PAD_ON = 13;
		internal const int TEX_PAD_OFF = 14;
		internal const int TEX_SOFT1_FRAME = 15;
		internal const int TEX_SOFT2_FRAME = 16;

		/// <summary>
		/// Column indexes into a TEXTURES row. T_IMG picks the source image, T_X and T_Y offset the
		/// drawn position, T_U and T_V give the source corner, and T_W and T_H give the size, all
		/// measured against the image's nominal width in IMAGE_WIDTH.
		/// </summary>
		internal const int T_IMG = 0;
		internal const int T_X = 1;
		internal const int T_Y = 2;
		internal const int T_U = 3;
		internal const int T_V = 4;
		internal const int T_W = 5;
		internal const int T_H = 6;

		/// <summary>
		/// Load reads these in this order, so a file's position is the T_IMG value that TEXTURES
		/// uses to reach it. A file missing from the jar leaves its slot null.
		/// </summary>
		internal static readonly string[] FILENAMES = new string[] {
			"keypad_mini.png",
			"keypad01.png",
			"keypad02.png",
			"keypad01_1.png",
			"battery_1.png",
		};

		/// <summary>
		/// Nominal widths the TEXTURES coordinates are written against, indexed like FILENAMES.
		/// Dividing a loaded image's real width by its entry gives the zoom for source rectangles:
		/// keypad_mini.png loaded at 582 pixels gives zoom 2, so a U of 80 reads from 160. TEXTURES
		/// rows only use images 0 and 1.
		/// </summary>
		internal static readonly int[] IMAGE_WIDTH = new int[] {
			291,
			480,
			320,
		};

		// IMAGE_INDEX, POSX, POSY, U, V, WIDTH, HEIGHT
		internal static readonly int[][] TEXTURES = new int[][] {
			new int[] { 1, 0, 0, 0, 0, 320, 65 },
			new int[] { 1, 0, 0, 0, 67, 320, 50 },
			new int[] { 1, 0, 0, 0, 118, 320, 90 },
			new int[] { 0, 0, 0, 80, 0, 80, 56 },
			new int[] { 0, 0, 0, 160, 0, 80, 56 },
			new int[] { 0, 0, 0, 0, 0, 80, 56 },
			new int[] { 0, 0, 0, 240, 26, 2*1+49, 15 },
			new int[] { 0, 0, 0, 240, 26, 2*24+3, 15 },
			new int[] { 0, 0, 0, 240, 41, 2*24+3, 15 },
			new int[] { 0, 0, 0, 243, 1, 21, 19 },
			new int[] { 0, 0, 0, 268, 1, 20, 19 },
			new int[] { 0, 0, 0, 432, 0, 52, 12 },
			new int[] { 0, 0, 0, 432, 53, 52, 12 },
			new int[] { 0, 0, 0, 432, 65, 22, 12 },
			new int[] { 0, 0, 0, 453, 65, 22, 12 },
			new int[] { 0, 0, 0, 0, 0, 80, 56 },
			new int[] { 0, 0, 0, 0, 0, 80, 56 },
		};

		// --------------------------------------------------------------------

		internal const int ID_SOFT1 = 0;
		/// <summary>
		/// Button ids index COMPONENTS and are the component ids that OnTouchEvent switches on.
		/// </summary>
		internal const int ID_SOFT2 = 1;
		internal const int ID_SOFT3 = 2;
		internal const int ID_SOFT4 = 3;
		internal const int ID_SOFTM = 4;
		internal const int ID_WEB = 5;
		internal const int ID_DEBUG = 6;
		internal const int ID_SKIP = 7;
		internal const int ID_DIALOG = 8;
		internal const int ID_HITTEST = 9;
		internal const int ID_SLOW = 10;
		internal const int ID_OPTION = 11;
		internal const int ID_LAYOUT = 12;
		internal const int ID_PAUSE = 13;
		internal const int ID_CAPTCHA = 14;
		internal const int ID_HIDE = 15;
		internal const int ID_TEXTRECT = 16;
		internal const int ID_PAD_ON = 17;
		internal const int ID_PAD_OFF = 18;

		// [0..] = { 左マージン, 右マージン, 上マージン, 下マージン, 画像番号, 押下時画像番号, 無効時画像番号 }
		internal static readonly int[][] COMPONENTS = new int[][] {
			// 0: Soft1
			new int[] { 10, -7, 10, 10, 3, 4, 5 },
			// 1: Soft2
			new int[] { -6, 10, 10, 10, 3, 4, 5 },
			// 2: Soft3
			new int[] { 10, -7, 10, 10, 3, 4, 5 },
			// 3: Soft4
			new int[] { -6, 10, 10, 10, 3, 4, 5 },
			// 4: SoftM
			new int[] { 10, 10, 10, 10, 3, 4, 5 },
			// 5: WEB
			new int[] { 10, -7, 10, 10, 3, 4, 5 },
			// 6: Debug
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 7: Skip
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 8: Dialog
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 9: HitTest
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 10: Slow
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 11: Option
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 12: Layout
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 13: Pause
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 14: Captcha
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 15: Hide
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 16: TextRect
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 17: Pad
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
			// 18: Pad
			new int[] { 1, 1, 0, 0, 6, 7, 8 },
		};
		/// <summary>
		/// Column indexes into a COMPONENTS row. The margins widen the hit rectangle beyond the
		/// pressed texture, and a negative margin narrows it. Soft1's pressed texture is 80 by 56,
		/// so with margins 10, -7, 10, 10 its hit area is 83 by 76, starting 10 left of and 10
		/// above the drawn position.
		/// </summary>
		internal const int C_L = 0;
		internal const int C_R = 1;
		internal const int C_T = 2;
		internal const int C_B = 3;
		internal const int C_TEX = 4;
		internal const int C_TEX_ON = 5;
		internal const int C_TEX_HIDE = 6;

		/// <summary>
		/// In MODE_FULL Draw adds no buttons, MODE_PLAIN places them in the band below the game
		/// view, and MODE_OVERLAP puts them in the bottom corners of the surface. mode_ starts as
		/// MODE_OVERLAP.
		/// </summary>
		public const int MODE_FULL = 0;
		public const int MODE_PLAIN = 1;
		public const int MODE_OVERLAP = 2;
		internal int mode_;

		public static bool FULLMODE_ENABLE = false;

		/// <summary>
		/// 縦と横の幅（フルモード時）・単位はドット。<br/>
		/// </summary>
		public static int SIZE_FULL = 160;
		/// <summary>
		/// 縦の幅（シンプルモード時）・単位はドット。<br/>
		/// </summary>
		public static int SIZE_PLAIN = 65;
		/// <summary>
		/// 縦の幅（シンプルモード時）・単位はドット。<br/>
		/// 高さが足りない場合、最小サイズはこの幅になる<br/>
		/// </summary>
		public static int SIZE_PLAIN_MIN = 40;
		/// <summary>
		/// Width of a corner soft-key column in pad units; GetSideViewRatio subtracts two of these
		/// from the game width.
		/// </summary>
		public const int SOFT_W = 82;

		/// <summary>
		/// The left soft label is matched against these names, ignoring case. A match makes Draw
		/// show the web button with its animated icon in place of Soft1.
		/// </summary>
		internal static readonly string[] WEB_NAMES = new string[] { "ｻｲﾄ", "site", "web" };

		// --------------------------------------------------------------------
		// インスタンス関連


		internal static GamePad instance_;

		internal IApplication app_;
		internal Canvas canvas_;
		internal TouchEffectManager effMan_;
		internal static Image[] images_;
		internal Font font_;
		/// <summary>
		/// Toggled by a click on the hittest button.
		/// </summary>
		internal bool visibleTouchRange_;
		/// <summary>
		/// Time the web button went down, or 0 when idle. OnTouchEvent acts on a hold longer than
		/// 5000 ms.
		/// </summary>
		internal long webTouchBegin_;
		/// <summary>
		/// When set, the debug row in MODE_PLAIN is not drawn. A long press on a pad button toggles
		/// it.
		/// </summary>
		internal bool hideDebugButton_;
		/// <summary>
		/// Hold timer like webTouchBegin_, but for the pad buttons, with a 1000 ms threshold.
		/// </summary>
		internal long padTouchBegin_;
		/// <summary>
		/// Current debug button page, cycled between 0 and 1 by the option button. Draw picks the
		/// debug row from it, and the option label shows it as page + 1.
		/// </summary>
		internal int optionPage_;
		/// <summary>
		/// Either 0 or 1; the layout button toggles it and passes it to SetLayoutMode.
		/// </summary>
		internal int layoutMode_;
		/// <summary>
		/// When set, Draw replaces the pad's buttons with a single undrawn hide hit area, so one
		/// tap brings them back.
		/// </summary>
		internal bool hide_;
		/// <summary>
		/// Set when Soft1 goes down and cleared when it is released.
		/// </summary>
		internal long restoreTouchBegin_;
		/// <summary>
		/// Built option label, reused while optionCachePage_ equals the page it was built for, so
		/// the string is not rebuilt on every frame.
		/// </summary>
		private static string optionCacheLabel_;
		internal int optionPageMax_ = 2;

		/// <summary>
		/// Parsed labels keyed by the whole label string and shared by all draws. Each value is {
		/// fields, colors } as built in AddTouch, and entries are never removed.
		/// </summary>
		private static Dictionary<string, object[]> dicLabels_ = new Dictionary<string, object[]>();
		private static int optionCachePage_ = -1;
		/// <summary>
		/// Reused by Draw for the debug row. Every frame each slot is reset to -1 and only slots 0
		/// to 6 are filled, so the remaining -1 slots are skipped.
		/// </summary>
		private static int[] debugButtonsBuffer_ = new int[20];

		/// <summary>
		/// Sets the pad scale so its 320-unit-wide layout matches the app's 240-unit base width at
		/// the app's scale. An app ratio of 200 gives imgW 480 and a pad ratio of 150. Only
		/// GetInstance calls this.
		/// </summary>
		private GamePad() {
			app_ = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			effMan_ = TouchEffectManager.GetInstance();
			// -----------------
			float ratio = app_.GetScaleRatio(true);
			float imgW = 240.0f * ratio / 100.0f;
			float compW = 320.0f;
			SetScaleRatio(imgW * 100.0f / compW);
			// -----------------
			SIZE_PLAIN = 65;
			font_ = new Font();
			font_.SetSize(14, true);
			mode_ = MODE_OVERLAP;
		}

		/// <summary>
		/// パッド用のテクスチャを読み込む。
		/// </summary>
		public static void Load(JarInflater jar) {
			// Must run before any drawing, because every draw path reads images_. A file the jar
			// reports with size -1 is skipped and its slot stays null. Any exception ends loading
			// silently, leaving the later slots null.
			try {
				images_ = new Image[FILENAMES.Length];
				for (int i = 0; i < images_.Length; i++) {
					if (jar.GetSize(FILENAMES[i]) != -1) {
						images_[i] = Image.Load(jar.GetData(FILENAMES[i]), Image.Format.Default, Image.Filter.Default);
					}
				}
			} catch (System.Exception) {
			}
		}
		/// <summary>
		/// Creates the instance on the first call and returns the same one afterwards.
		/// </summary>
		public static GamePad GetInstance() {
			if (instance_ == null) {
				instance_ = new GamePad();
			}
			return instance_;
		}

		// ---------------------------------------------------------------------

		public int GetMode() {
			return mode_;
		}

		/// <summary>
		/// The new mode takes effect on the next Draw. Unlike a pad button click, this does not
		/// save it.
		/// </summary>
		public void SetMode(int mode) {
			mode_ = mode;
		}

		// ---------------------------------------------------------------------

		public override bool IsGameSurface() {
			return false;
		}
		/// <summary>
		/// Shorthand overloads: value defaults to 0 and enable defaults to true.
		/// </summary>
		private void AddTouch(Graphics g, float x, float y, int id) {
			AddTouch(g, x, y, id, 0, true);
		}

		private void AddTouch(Graphics g, float x, float y, int id, int value) {
			AddTouch(g, x, y, id, value, true);
		}

		/// <summary>
		/// Paints one button and registers its hit area; with g null it skips painting and only
		/// registers. Coordinates are relative to the current graphics origin, so the origin is
		/// folded into x and y and reset to 0. The finally block restores it, including on the
		/// early returns below.
		/// </summary>
		private void AddTouch(Graphics g, float x, float y, int id, int value, bool enable) {
			int[] c = COMPONENTS[id];
			int[] t = TEXTURES[c[C_TEX]];
			int texId = c[C_TEX];

			int origX = 0;
			int origY = 0;
			if (g != null) {
				origX = g.GetOriginX();
				origY = g.GetOriginY();
				x += origX;
				y += origY;
				g.SetOrigin(0, 0);
			}
			try {
				if (g != null) {
					if (enable) {
						// ---------------------------------------------------

						DrawImage(g, x, y, texId);

						// ---------------------------------------------------

						if (CheckFirstTouch(id) && c[C_TEX_ON] != -1) {
							// The pressed picture is drawn over the normal one while
							// CheckFirstTouch reports this id.
							DrawImage(g, x, y, c[C_TEX_ON]);
						}

						// ---------------------------------------------------

						// ソフトラベルの描画
						string label = null;
						// Labels take the form "text|r,g,b|r,g,b[,a]": the first field is the
						// text, the second the text colour and the third a background fill. Soft
						// buttons take their text from the canvas, while debug buttons use fixed
						// strings.
						if (id == ID_SOFT1 || id == ID_WEB) {
							label = canvas_.GetSoftLabelL();
						} else if (id == ID_SOFT2) {
							label = canvas_.GetSoftLabelR();
						} else if (id == ID_SOFT3) {
							label = canvas_.GetSoftLabel(2);
						} else if (id == ID_SOFT4) {
							label = canvas_.GetSoftLabel(3);
						} else if (id == ID_DEBUG) {
							label = "debug|200,0,0";
						} else if (id == ID_SKIP) {
							label = "skip|255,255,255";
						} else if (id == ID_DIALOG) {
							label = "dialog|0,255,0,64";
						} else if (id == ID_HITTEST) {
							label = "hittest";
						} else if (id == ID_SLOW) {
							label = "slow|255,255,255";
						} else if (id == ID_OPTION) {
							// The option label only changes with optionPage_, so it is rebuilt
							// only when the page differs from the cached one. On page 0 of 2 it
							// reads "1 / 2" in white on a translucent red fill.
							if (optionCachePage_ != optionPage_) {
								optionCacheLabel_ = (optionPage_ + 1) + " / " + optionPageMax_ + "|255,255,255|200,0,0,128";
							}
							optionCachePage_ = optionPage_;
							label = optionCacheLabel_;
						} else if (id == ID_LAYOUT) {
							label = "layout";
						} else if (id == ID_PAUSE) {
							label = FormManager.GetInstance().IsPause() ? "play" : "pause";
						} else if (id == ID_CAPTCHA) {
							label = "captcha";
						} else if (id == ID_HIDE) {
							label = "hide";
						} else if (id == ID_TEXTRECT) {
							label = "text";
						} else if (id == ID_SOFTM) {
							// The middle soft button shows soft label 2, or label 3 when label 2
							// is null.
							label = canvas_.GetSoftLabel(2);
							if (label == null) {
								label = canvas_.GetSoftLabel(3);
							}
						} else if (id == ID_PAD_ON) {
							// Pad buttons draw an icon 10 right and 4 down and have no label, so
							// the text steps below are skipped.
							DrawImage(g, x + 10, y + 4, TEX_PAD_ON);
						} else if (id == ID_PAD_OFF) {
							DrawImage(g, x + 10, y + 4, TEX_PAD_OFF);
						}

						if (label != null) {
							// キャッシュにないなら処理してキャッシュに入れる
							object[] cached = null;
							// Each distinct label is parsed once. Colour groups of three or four
							// numbers go through Graphics.GetColorOfRGB, and a group of any other
							// size leaves its colour at 0.
							if (!dicLabels_.TryGetValue(label, out cached)) {
								string[] parts = label.Split('|');
								string[][] fields = new string[parts.Length][];
								int[] colors = new int[2];
								for (int j = 0; j < fields.Length; j++) {
									fields [j] = parts [j].Split (',');
									if (j > 0) {
										if (fields [j].Length == 3) {
											colors [j - 1] = Graphics.GetColorOfRGB (int.Parse (fields [j] [0]), int.Parse (fields [j] [1]), int.Parse (fields [j] [2]));
										} else if (fields [j].Length == 4) {
											colors [j - 1] = Graphics.GetColorOfRGB (int.Parse (fields [j] [0]), int.Parse (fields [j] [1]), int.Parse (fields [j] [2]), int.Parse (fields [j] [3]));
										}
									}
								}
								dicLabels_[label] = cached = new object[] { fields, colors };
							}
							string[][] labelFields = (string[][])cached [0];
							int[] labelColors = (int[])cached [1];
							// From here label holds only the text before the first '|'.
							label = labelFields [0] [0];
							
							// A colour of 0 or less counts as unset, so the text falls back to
							// white and no fill is drawn.
							int color = Graphics.GetColorOfRGB(255, 255, 255);
							if (0 < labelColors.Length && labelColors[0] > 0) {
								color = labelColors[0];
							}
							if (1 < labelColors.Length && labelColors[1] > 0) {
								// The fill covers the button interior inset by one pixel. It is
								// skipped while the pressed picture is showing.
								if (CheckFirstTouch(id) == false || c[C_TEX_ON] == -1) {
									g.SetColor (labelColors [1]);
									g.FillRect(x + t[T_X] + 1, y + t[T_Y] + 1, t[T_W] - 3, t[T_H] - 3);
								}
							}

							// テキスト描画
							float tx = x + (t [T_W] + t [T_X]) / 2.0f - 1;
							// The text is centred on the button. For an 80 by 56 button at x, the
							// centre is x + 39, and DrawText gets a 60-wide box starting 30 to its
							// left.
							float ty = y + (t [T_H] + t [T_Y]) / 2.0f - 1;

							if (id == ID_WEB) {
								// The icon alternates between two frames every 400 ms.
								DrawImage(g, tx - 22, ty - 10, (JSystem.CurrentTimeMillis() % 800L < 400L) ? TEX_BRIRILIN1 : TEX_BRIRILIN2);
								// WEBラベルが一字足りないのでずらし
								tx += 12;
							}
							// Small debug buttons get an 8-point copy of the current font, and
							// other buttons get size 10. The PopFont below undoes either push.
							if (c[C_TEX] == TEX_SBUTTON) {
								Font f = g.GetFont(null);
								f.SetSize(8, true);
								g.PushFont(f);
							} else {
								g.PushFont(10);
							}
							g.SetColor(color);
							g.DrawText(Language.TranslateSoftLabel(label), tx - 30, ty, 60, 34);
									g.PopFont();
						}
					} else {
						// Disabled buttons return before the hit area code below, so they cannot
						// be touched. The middle soft button in full mode draws nothing at all.
						if (id == ID_SOFTM && mode_ == MODE_FULL) {
							return;
						} else {
							// Soft3, Soft4 and the middle button show their disabled picture only
							// when their canvas label exists, so an absent key leaves no trace.
							bool showDisabled = c[C_TEX_HIDE] != -1;
							if (showDisabled) {
								if (id == ID_SOFT3) {
									showDisabled = canvas_.GetSoftLabel(2) != null;
								} else if (id == ID_SOFT4) {
									showDisabled = canvas_.GetSoftLabel(3) != null;
								} else if (id == ID_SOFTM) {
									showDisabled = canvas_.GetSoftLabel(2) != null || canvas_.GetSoftLabel(3) != null;
								}
							}
							if (showDisabled) {
								DrawImage(g, x, y, c[C_TEX_HIDE]);
							}
							return;
						}
					}

				}
				// ---------------------------------------------------
				// 当たり判定

				if (enable && c[C_TEX_ON] != -1) {
					t = TEXTURES[c[C_TEX_ON]];
					float w = t[T_W] + c[C_L] + c[C_R] - t[T_X];
					float h = t[T_H] + c[C_T] + c[C_B] - t[T_Y];
					float px = x - c[C_L] + t[T_X];
					float py = y - c[C_T] + t[T_Y];
					
					TouchOption option = null;
					// The dialog button, and the skip button in full mode, are created with
					// OPTION_JOINT_UP; every other button gets default options.
					if (id == ID_DIALOG) {
						option = TouchOption.Create(TouchOption.OPTION_JOINT_UP);
					}
					if(id == ID_SKIP && mode_ == MODE_FULL) {
						option = TouchOption.Create(TouchOption.OPTION_JOINT_UP);
					}
					if (option == null) {
						option = TouchOption.Create();
					}
					// Modes other than MODE_OVERLAP add OPTION_SCREEN_OVERLAP to the flags.
					if (mode_ != MODE_OVERLAP) {
						option.Flag(option.flag | TouchOption.OPTION_SCREEN_OVERLAP);
					}
					string softLabel = canvas_.GetSoftLabelR();
					{
						FormBase topmost = FormManager.GetInstance().GetTopForm();
						// This applies in overlap mode while the right label equals
						// AppData.softLabels_[3] and the top form's id is 3 or 4. In that case the
						// right soft button's hit area grows 10 to the left and 30 upward.
						if(mode_ == MODE_OVERLAP &&  id == ID_SOFT2 && softLabel.Equals(AppData.softLabels_[3])) {
							if (topmost.GetId() == 4 || topmost.GetId() == 3) {
								px -= 10;w += 10;
								py -= 30;h += 30;
							}
						}
					}
					
					
					
					// Coordinates are truncated to int. The paint position stored on the component
					// is where OnTouchEvent places the press effect.
					TouchComponent touch = AddTouchComponent(id, (int) px, (int) py, (int) w, (int) h, value, option);
					if (touch != null) {
						touch.SetPaint((int)x, (int)y);
					}
				}
			} finally {
				if (g != null) {
					g.SetOrigin(origX, origY);
				}
			}
		}

		/// <summary>
		/// Dispatches by component id and event type. After the switch, clicks on buttons with a
		/// pressed picture also spawn a press effect.
		/// </summary>
		protected override void OnTouchEvent(TouchEvent evt) {
			TouchComponent c = evt.component;
			FormManager fm = FormManager.GetInstance();

			int id = evt.component.id;
			int type = evt.type;

			switch (id) {
			case ID_SKIP:
				// Skip, dialog and slow act as held keys. A touch down presses the component's key
				// value. A joint down does the same when that key is not already down and this id
				// is the first touch. Up or joint up releases the key.
				if (type == TouchEvent.TOUCH_DOWN || (type == TouchEvent.TOUCH_JOINT_DOWN && canvas_.CheckKeyState(c.value) == false && CheckFirstTouch(id))) {
					canvas_.KeyDown(c.value, true);
					break;
				}
				if (type == TouchEvent.TOUCH_UP || type == TouchEvent.TOUCH_JOINT_UP) {
					canvas_.KeyUp(c.value);
					break;
				}
				break;
			case ID_DIALOG:
				if (type == TouchEvent.TOUCH_DOWN || (type == TouchEvent.TOUCH_JOINT_DOWN && canvas_.CheckKeyState(c.value) == false && CheckFirstTouch(id))) {
					canvas_.KeyDown(c.value, true);
					break;
				}
				if (type == TouchEvent.TOUCH_UP || type == TouchEvent.TOUCH_JOINT_UP) {
					canvas_.KeyUp(c.value);
					break;
				}
				break;
			case ID_HITTEST:
				if (type == TouchEvent.TOUCH_CLICK) {
					visibleTouchRange_ = !visibleTouchRange_;
					break;
				}
				break;
			case ID_SLOW:
				if (type == TouchEvent.TOUCH_DOWN || (type == TouchEvent.TOUCH_JOINT_DOWN && canvas_.CheckKeyState(c.value) == false && CheckFirstTouch(id))) {
					canvas_.KeyDown(c.value, true);
					break;
				}
				if (type == TouchEvent.TOUCH_UP || type == TouchEvent.TOUCH_JOINT_UP) {
					canvas_.KeyUp(c.value);
					break;
				}
				break;
			case ID_PAD_OFF:
			case ID_PAD_ON:
				// Only in DEBUG builds without PTW. Holding a pad button longer than 1000 ms
				// toggles the debug row and clears the registered touch components, so the next
				// Draw rebuilds them. Resetting padTouchBegin_ to 0 makes one hold toggle only
				// once.
				if (Config.DEBUG && !Config.PTW) {
					if (type == TouchEvent.TOUCH_DOWN) {
						padTouchBegin_ = JSystem.CurrentTimeMillis();
					}
					if (type == TouchEvent.TOUCH_JOINT_DOWN && padTouchBegin_ > 0 && CheckFirstTouch(id) && JSystem.CurrentTimeMillis() - padTouchBegin_ > 1000L) {
						padTouchBegin_ = 0;
						hideDebugButton_ = !hideDebugButton_;
						ClearTouchComponent();
						break;
					} else if (type == TouchEvent.TOUCH_UP) {
						padTouchBegin_ = 0;
					}
				}
				// A click on the on button picks full mode and a click on the off button picks
				// plain mode, stored in slot 11 of the system save. A failed save is ignored, and
				// the mode still changes.
				if (type == TouchEvent.TOUCH_CLICK) {
					AppData ad = AppData.GetInstance();
					int mode = (id == ID_PAD_ON) ? MODE_FULL : MODE_PLAIN;
					SetMode(mode);
					ad.sysSave_.ints[11] = mode;
					try {
						ad.SaveSystem();
					} catch (System.Exception) {
					}
				}
				break;
			case ID_WEB:
				if (type == TouchEvent.TOUCH_CLICK) {
					canvas_.KeyClick(c.value);
				}
				// A hold longer than 5000 ms on the web button pushes a new SpForm when the top
				// form's id is 1. When the top form has id 4 and is a SubForm whose type_ equals
				// ID_PAD_ON, the hold sets two soft labels on it instead. webTouchBegin_ is
				// cleared on the push, so a hold pushes only once.
				FormBase top = fm.GetTopForm();
				if (type == TouchEvent.TOUCH_DOWN) {
					webTouchBegin_ = JSystem.CurrentTimeMillis();
					break;
				}
				if (type == TouchEvent.TOUCH_JOINT_DOWN && webTouchBegin_ > 0 && CheckFirstTouch(id) && JSystem.CurrentTimeMillis() - webTouchBegin_ > 5000L) {
					if (top.GetId() == 1) {
						webTouchBegin_ = 0;
						fm.Push(new form.SpForm());
					} else if (top.GetId() == 4 && ((form.SubForm) top).type_ == ID_PAD_ON) {
						string s1 = AppData.softLabels_[23];
						string s3 = AppData.softLabels_[3];
						top.SetSoftLabel(s1, s3, null, null);
					}
					break;
				}
				if (type == TouchEvent.TOUCH_UP || type == TouchEvent.TOUCH_JOINT_UP) {
					webTouchBegin_ = 0;
					break;
				}
				break;
			case ID_OPTION:
				if (type == TouchEvent.TOUCH_CLICK) {
					// With optionPageMax_ at 2, pages cycle 0, 1, 0.
					optionPage_ = (optionPage_ + 1) % optionPageMax_;
					break;
				}
				break;
			case ID_LAYOUT:
				if (type == TouchEvent.TOUCH_CLICK) {
					// Flips between 0 and 1 and applies the new mode immediately.
					layoutMode_ = (layoutMode_ + 1) % 2;
					SetLayoutMode(layoutMode_);
					break;
				}
				break;
			case ID_PAUSE:
				if (type == TouchEvent.TOUCH_DOWN) {
					// Pause toggles on touch down rather than on click.
					fm.SetPause(!fm.IsPause());
					// イベント中PAUSEした場合に、たまにエフェクトが残ってしまうクラッシュを回避
					TouchEffectManager.GetInstance().Clear();
					break;
				}
				break;
			case ID_CAPTCHA:
				if (type == TouchEvent.TOUCH_CLICK) {
					fm.Capture(GameView.GetInstance(), null, null, false, true);
					break;
				}
				break;
			case ID_HIDE:
				if (type == TouchEvent.TOUCH_CLICK) {
					hide_ = !hide_;
					// Also calls JSystem.Gc.
					JSystem.Gc();
					break;
				}
				break;
			case ID_TEXTRECT:
				if (type == TouchEvent.TOUCH_CLICK) {
					TextLayout.SetRenderRectVisible(!TextLayout.GetRenderRectVisible());
					break;
				}
				break;
			case ID_SOFT1:
				if (type == TouchEvent.TOUCH_CLICK) {
					canvas_.KeyClick(c.value);
				}
				if (type == TouchEvent.TOUCH_DOWN) {
					// Besides forwarding clicks like the other keys, Soft1 records its press time
					// and clears it on release.
					restoreTouchBegin_ = JSystem.CurrentTimeMillis();
				}
				if (type == TouchEvent.TOUCH_UP || type == TouchEvent.TOUCH_JOINT_UP) {
					restoreTouchBegin_ = 0;
				}
				break;
			default:
				// Soft keys and any other id forward a click as a key click with the component's
				// value.
				if (type == TouchEvent.TOUCH_CLICK) {
					canvas_.KeyClick(c.value);
				}
				break;
			}

			// 押下エフェクト
			if (type == TouchEvent.TOUCH_CLICK && c.paintX != int.MaxValue && COMPONENTS[id][C_TEX_ON] != -1 && id != ID_PAD_ON && id != ID_PAD_OFF) {
				int[] t = TEXTURES[COMPONENTS[id][C_TEX_ON]];
				Image img = images_[t[T_IMG]];
				float zoom = img.GetWidth() / (float)IMAGE_WIDTH[t[T_IMG]];
				object[] param = new object[] { images_[t[T_IMG]], new float[] { t[T_W], t[T_H], t[T_U] * zoom, t[T_V] * zoom, t[T_W] * zoom, t[T_H] * zoom } };
				effMan_.AddEffect(this, TouchEffect.ID_BUTTON, c.paintX + t[T_X], c.paintY + t[T_Y], c, param);
			}
		}

		/// <summary>
		/// Draws in two scales. The background bands are drawn first at scale 100, in surface
		/// pixels. Buttons are drawn at the pad scale, where MY_WIDTH and MY_HEIGHT give the
		/// surface size in pad units. Any exception ends the frame silently, and the finally block
		/// always restores the scale, render rect, font, localization setting and GL state.
		/// </summary>
		public override void Draw(Graphics g) {
			SurfaceBase view = SurfaceManager.view_;
			FormManager fm = FormManager.GetInstance();
			Font oldFont = g.GetFont(null);
			try {
				g.BeginGLRender(true);
				Font.PushLocalizeSetting(false);
				g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
				g.Scale(100);
				g.SetFont(font_);
				// 広告表示範囲を避けたサイズでパッドを表示するか
				bool normalPadSize = true;
				// With ads enabled, the pad counts as normal size only when the screen height
				// without the ad, minus the 240-unit game height at the app scale, still fits
				// SIZE_FULL at the pad scale. The result only gates the plain-mode debug row,
				// together with Config.DEBUG.
				if (GameDefines.ADMOB_ENABLE) {
					Canvas cv = Canvas.GetInstance();
					IApplication app = IApplication.GetCurrentApp();
					int realHeight = cv.GetHeight() - GameDefines.GetAdHeight();// 広告を除いた縦
					float scaleRatio = app.GetScaleRatio(false);
					int virtualHeight = (int)(240.0f * scaleRatio / 100.0f);// 仮想縦
					normalPadSize = (realHeight - virtualHeight) >= SIZE_FULL * GetScaleRatio() / 100.0f;
				}


				bool supportWebSoft = false;
				string soft1Label = canvas_.GetSoftLabelL();
				for (int i = 0; i < WEB_NAMES.Length; i++) {
					if (StringEx.EqualsIgnoreCase(WEB_NAMES[i], soft1Label)) {
						supportWebSoft = true;
						break;
					}
				}

				// For example, a surface 480 pixels wide at pad scale 150 is 320 units wide.
				int MY_WIDTH = (int) (GetWidth() * 100 / GetScaleRatio());
				int MY_HEIGHT = (int) (GetHeight() * 100 / GetScaleRatio());
				// Space between the surface edges and the game view. It is in pixels here and
				// converted to pad units after the scale switch.
				int topSpace = view.GetY() - GetY();// 画面上のスペース
				int bottomSpace = (GetY() + GetHeight()) - (view.GetY() + view.GetHeight());// 画面下のスペース
				// The top band image is 50 high. A band at least that tall gets the image
				// stretched to fit it. A shorter band gets the image at full height, shifted up so
				// that only its lower part shows: a 30-pixel band draws it from y -20.
				if (topSpace > 0) {
					int size = TEXTURES[TEX_BG_HIDE2_TOP][T_H];
					if (size <= topSpace) {
						DrawScaledImage(g, 0.0f, 0.0f, GetWidth(), topSpace, TEX_BG_HIDE2_TOP);
					} else {
						DrawScaledImage(g, 0.0f, topSpace - size, GetWidth(), size, TEX_BG_HIDE2_TOP);
					}
				}
				if (mode_ == MODE_FULL) {
				} else if (mode_ == MODE_PLAIN) {
					// Plain mode covers the bottom band with a 90-high image, starting one pixel
					// above the band and one pixel taller. A band shorter than 90 gets the full
					// image, which runs past the bottom of the surface.
					if (bottomSpace > 0) {
						int size = TEXTURES[TEX_BG_HIDE2_BOTTOM][T_H];
						int y = GetHeight() - bottomSpace;
						if (size <= bottomSpace) {
							DrawScaledImage(g, 0.0f, y - 1, GetWidth(), bottomSpace + 1, TEX_BG_HIDE2_BOTTOM);
						} else {
							DrawScaledImage(g, 0.0f, y - 1, GetWidth(), size + 1, TEX_BG_HIDE2_BOTTOM);
						}
					}
				}
				g.Scale(GetScaleRatio());// タッチボタン描画前にスケーリングを元に戻しておく。

				topSpace = (int)(topSpace * 100 / GetScaleRatio());
				bottomSpace = (int)(bottomSpace * 100 / GetScaleRatio());

				if (mode_ == MODE_FULL) {
					// なにもしない
				} else if (mode_ == MODE_PLAIN) {
					// The origin moves to the top of the bottom band, so posY and the debug row's
					// py are measured from there. AddTouch folds this origin back in.
					g.SetOrigin(0, MY_HEIGHT - bottomSpace);

					int posY = 7;
					// DEBUG builds place the soft row 3 units higher, at 4.
					if(Config.DEBUG) {
						posY = 4;
					}
					if (supportWebSoft) {
						// The key values are distinct powers of two, 1 << 21 to 1 << 24. Each is
						// kept on its touch component and sent to the canvas on click. The right
						// soft key is enabled only when its label is non-empty.
						AddTouch(g, 5, posY, ID_WEB, 2097152);
						AddTouch(g, 243, posY, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);
						if (Language.Japanese()) {
							DrawImage(g, 15, 48, TEX_COPYLIGHT);
						} else {
							DrawImage(g, 15, 48, TEX_COPYLIGHT_EN);
						}
					} else {
						AddTouch(g, 5, posY, ID_SOFT1, 2097152, StringEx.Length(canvas_.GetSoftLabelL()) > 0);
						AddTouch(g, 243, posY, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);
					}
					string soft3 = canvas_.GetSoftLabel(2);
					string soft4 = canvas_.GetSoftLabel(3);
					// With both extra labels, Soft3 and Soft4 are centred on the second and third
					// of four equal columns between 5 and MY_WIDTH - 5. At width 320 Soft3 lands
					// at 121 - 40 = 81. With only one label, the middle button sits at the surface
					// centre and carries that label's key value.
					if (soft3 != null && soft4 != null) {
						float[] px = GetDivisionArea(5, MY_WIDTH - 5, 0, 1, 4);
						AddTouch(g, px[2] - TEXTURES[TEX_BUTTON][T_W] / 2, posY, ID_SOFT3, 8388608, soft3.Length > 0);
						px = GetDivisionArea(5, MY_WIDTH - 5, 0, 2, 4);
						AddTouch(g, px[2] - TEXTURES[TEX_BUTTON][T_W] / 2, posY, ID_SOFT4, 16777216, soft4.Length > 0);
					} else if (soft3 != null || soft4 != null) {
						if (soft3 != null) {
							AddTouch(g, MY_WIDTH / 2 - TEXTURES[TEX_BUTTON][T_W] / 2, posY, ID_SOFTM, 8388608, soft3.Length > 0);
						} else if (soft4 != null) {
							AddTouch(g, MY_WIDTH / 2 - TEXTURES[TEX_BUTTON][T_W] / 2, posY, ID_SOFTM, 16777216, soft4.Length > 0);
						}
					}
					// When hidden, no buttons are drawn, only a 35-high hide area, and under PTW
					// not even that.
					if (hide_) {
						if (!Config.PTW) {
							AddTouchComponent(ID_HIDE, 0, g.GetOriginY() + bottomSpace - (19 + 11), GetWidth(), 35, 0, null);
						}
					} else if (!normalPadSize || Config.DEBUG) {
						// The debug row spreads seven equal columns across the surface, filled
						// from debugButtonsBuffer_ for the current option page. The option button
						// sits flush left in column 0 and column 3 is flush right; the rest are
						// centred. All sit 21 units above the band's bottom, and under PTW only
						// skip remains.
						if (Config.DEBUG && hideDebugButton_ == false && fm.IsCapturing() == false) {
							int[] ids = debugButtonsBuffer_;
							for (int i = 0; i < ids.Length; i++) {
								ids[i] = -1;
							}
							
							if (!Config.PTW) { ids[0] = ID_OPTION; }
							if (optionPage_ == 0) {
								if (!Config.PTW) { ids[1] = ID_HITTEST; }
								if (!Config.PTW) { ids[2] = ID_LAYOUT; }
								if (!Config.PTW) { ids[3] = ID_DEBUG; }
								ids[4] = ID_SKIP;
								if (!Config.PTW) { ids[5] = ID_SLOW; }
								if (!Config.PTW) { ids[6] = ID_HIDE; }
								
							} else if (optionPage_ == 1) {
								if (!Config.PTW) { ids[1] = ID_CAPTCHA; }
								if (!Config.PTW) { ids[2] = ID_PAUSE; }
								ids[4] = ID_SKIP;
								if (!Config.PTW) { ids[5] = ID_TEXTRECT; }
								if (!Config.PTW) { ids[6] = ID_PAD_ON; }
							}
							for (int i = 0; i < ids.Length; i++) {
								if (ids[i] == -1) {
									continue;
								}
								float[] area = GetDivisionArea (3, MY_WIDTH - 3, 0, i, 7);
								int id = ids [i];
								float px = area [2] - TEXTURES [TEX_SBUTTON] [T_W] / 2;
								if (i == 0) {
									px = area [0];
								} else if (i == 3) {
									px = area [1] - TEXTURES [TEX_SBUTTON] [T_W];
								}
								int py = bottomSpace - 21;
								// Slow, skip and debug carry key values 1024, 16 and 1; the rest
								// register with value 0.
								int keyValue = -1;
								if (id == ID_SLOW) {
									keyValue = 1024;
								}
								if (id == ID_SKIP) {
									keyValue = 16;
								}
								if (id == ID_DEBUG) {
									keyValue = 1;
								}
								if (keyValue == -1) {
									AddTouch (g, px, py, id);
								} else {
									AddTouch (g, px, py, id, keyValue);
								}
							}
						}
					}
				} else if (mode_ == MODE_OVERLAP) {
					// オーバーレイゲームの場合
					int x = -11;
					// Overlap mode puts the soft keys in the bottom corners, 48 units above the
					// bottom. A small side view moves the right key 6 units further left and drops
					// both frames.
					int x2 = MY_WIDTH - 29 - 34;
					int y = MY_HEIGHT - (48);
					if (IsSmallSideView()) {
						// 液晶画面があふれてしまわないように横の描画位置を調整
						x2 = MY_WIDTH - 29 - 40;
					} else {
						DrawImage(g, x + 0, y, TEX_SOFT1_FRAME);
						DrawImage(g, x2, y, TEX_SOFT2_FRAME);
					}
					if (supportWebSoft) {
						AddTouch(g, x + 0, y, ID_WEB, 2097152);
						AddTouch(g, x2, y, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);
						int xx = 10;
						int yy = -20;
						if (IsSmallSideView()) {
							xx = 0 - 2;
							yy = -20 + 14;
						}
						if (Language.Japanese()) {
							DrawImage(g, x + xx, y + yy, TEX_COPYLIGHT);
						} else {
							DrawImage(g, x + xx, y + yy, TEX_COPYLIGHT_EN);
						}
					} else {
						AddTouch(g, x + 0, y, ID_SOFT1, 2097152, StringEx.Length(canvas_.GetSoftLabelL()) > 0);
						AddTouch(g, x2, y, ID_SOFT2, 4194304, StringEx.Length(canvas_.GetSoftLabelR()) > 0);
					}
					// When hidden, only the hide area remains, at the hide button's spot.
					// Otherwise DEBUG builds add small buttons 15 units above the soft keys: three
					// measured from the left, two from the right, and hide 20 above skip.
					if (hide_) {
						if (!Config.PTW) {
							AddTouchComponent(ID_HIDE, x2 + 29 - 14, y - (11 + 4) - 20, GetWidth(), 35, 0, null);
						}
					} else {
						if (Config.DEBUG && fm.IsCapturing() == false) {
							AddTouch(g, x + 14, y - (11 + 4), ID_DEBUG, 1);
							AddTouch(g, x + 14 + 60, y - (11 + 4), ID_HITTEST);
							AddTouch(g, x + 14 + 60 + 60, y - (11 + 4), ID_CAPTCHA);
							AddTouch(g, x2 + 29 - 14 - 60, y - (11 + 4), ID_SLOW, 1024);
							AddTouch(g, x2 + 29 - 14, y - (11 + 4), ID_SKIP, 16);
							AddTouch(g, x2 + 29 - 14, y - (11 + 4) - 20, ID_HIDE);
						}
					}
				}
				
				// Returning here still runs the finally block.
				return;
			} catch (System.Exception) {
			} finally {
				g.Scale(100);
				g.ClearRenderRect();
				Font.PopLocalizeSetting();
				g.SetFont(oldFont);
				g.EndGLRender(false);
			}
		}

		/// <summary>
		/// True only while GetSideViewRatio is positive, which can only happen in overlap mode.
		/// </summary>
		public bool IsSmallSideView() {
			return 0 < GetSideViewRatio();
		}

		/// <summary>
		/// Ratio of the game width left after two soft columns to 240: a game width of 356 gives
		/// 192 / 240 = 0.8, which is returned. At 0.9 or above, or outside overlap mode, the result
		/// is 0. A game narrower than 164 gives a negative result, which IsSmallSideView treats as
		/// false.
		/// </summary>
		public float GetSideViewRatio() {
			GameView gv = GameView.GetInstance();
			float ratio = (gv.GetGameWidth() - SOFT_W * 2) / 240f;
			if (GetMode() == MODE_OVERLAP && ratio < 0.9f) {
				return ratio;
			}
			return 0;
		}

		/// <summary>
		/// The soft column width, scaled by a positive side ratio and truncated: 82 at ratio 0.8
		/// gives 65.
		/// </summary>
		public int GetSideSize() {
			int w = SOFT_W;
			float ratio = GetSideViewRatio();
			if (0 < ratio) {
				w = (int)(w * ratio);
			}
			return w;
		}

		/// <summary>
		/// Draws a soft key shrunk by the side ratio and registers its hit area. It returns false
		/// without drawing when the view is not small or the key has no label. The key counts as
		/// left when x is left of the game width. Shrunk pictures stay anchored to the bottom edge,
		/// and right keys also to the right edge.
		/// </summary>
		private bool DrawSoftLabel(Graphics g, float x, float y, int id, int value, bool enable) {
			if (IsSmallSideView() == false) {
				return false;
			}
			
			bool isLeft = x < GameView.GetInstance().GetGameWidth();
			int[] c = COMPONENTS[id];
			int[] t = TEXTURES[c[C_TEX]];
			int texId = c[C_TEX];
			string label = null;
			if (id == ID_SOFT1 || id == ID_WEB) {
				label = (canvas_.GetSoftLabelL());
			} else if (id == ID_SOFT2) {
				label = (canvas_.GetSoftLabelR());
			} else if (id == ID_SOFT3) {
				label = (canvas_.GetSoftLabel(2));
			} else if (id == ID_SOFT4) {
				label = (canvas_.GetSoftLabel(3));
			}

			if (label == null) {
				return false;
			}

			float basePx = x;
			float basePy = y;

			float ratio = GetSideViewRatio();
			int tw = (int)(t[T_W] * ratio);
			int th = (int)(t[T_H] * ratio);
			// At ratio 0.8, an 80 by 56 button shrinks to 64 by 44, so a right key moves 16 right
			// and either key moves 12 down.
			if (isLeft == false) {
				x += (t[T_W] - tw);
			}
			y += (t[T_H] - th);

			switch (id) {
			case ID_SOFT1:
			case ID_WEB:
				DrawSoftLabelImage(g, x - 2, y - 3, TEX_SOFT1_FRAME);
				break;
			case ID_SOFT2:
				DrawSoftLabelImage(g, x - 6, y - 3, TEX_SOFT2_FRAME);
				break;
			}

			// A disabled key with a disabled picture stops after drawing it, without text or a hit
			// area.
			if (enable == false && c[C_TEX_HIDE] != -1) {
				DrawSoftLabelImage(g, x, y, c[C_TEX_HIDE]);
				return true;
			}
			DrawSoftLabelImage(g, x, y, texId);

			// The pressed picture is placed from the unshifted base position, using its own
			// shrink.
			if (CheckFirstTouch(id) && c[C_TEX_ON] != -1) {
				int[] t2 = TEXTURES[c[C_TEX_ON]];
				int tw2 = (int)(t2[T_W] * ratio);
				int th2 = (int)(t2[T_H] * ratio);
				if (isLeft == false) {
					basePx += (t2[T_W] - tw2);
				}
				basePy += (t2[T_H] - th2);
				DrawSoftLabelImage(g, basePx, basePy, c[C_TEX_ON]);
			}

			// テキスト描画
			float tx = x + (t [T_W] + t [T_X]) * ratio / 2.0f - 1;
			float ty = y + (t [T_H] + t [T_Y]) * ratio / 2.0f - 1;

			if (id == ID_WEB) {
				// The animated icon is drawn with the canvas linear filter on, and the previous
				// setting is restored afterwards.
				bool linear = canvas_.IsLinearFilterEnable();
				canvas_.SetLinearFilterEnable(true);
				float tmpX = tx - 27 * ratio;
				float tmpY = ty - 10 * ratio;
				int frame = (JSystem.CurrentTimeMillis() % 800L < 400L) ? TEX_BRIRILIN1 : TEX_BRIRILIN2;
				DrawSoftLabelImage(g, tmpX, tmpY, frame);

				canvas_.SetLinearFilterEnable(linear);
				// WEBラベルが一字足りないのでずらし
				tx += 12 * ratio;
			}
			// The font size scales with the side ratio too.
			g.PushFont((int)(g.GetFont(null).GetSize() * ratio));
			g.SetColor(255, 255, 255);
			g.DrawString(Language.TranslateSoftLabel(label), tx, ty, 34);
			g.PopFont();
	
			// The width shrinks by the ratio. The height keeps its full value plus half the
			// picture's lost height, and the top rises by the same half. At ratio 0.8 a 56-high
			// picture gives dy 11.2, so the area starts 5.6 higher.
			if (enable && c[C_TEX_ON] != -1) {
				t = TEXTURES[c[C_TEX_ON]];
				float w = t[T_W] + c[C_L] + c[C_R] - t[T_X];
				float h = t[T_H] + c[C_T] + c[C_B] - t[T_Y];
				float px = x - c[C_L] + t[T_X];
				float py = y - c[C_T] + t[T_Y];

				w *= ratio;
				float dy = t[T_H] * (1 - ratio);
				py -= dy / 2;
				h += dy / 2;
				TouchComponent touch = AddTouchComponent(id, (int) px, (int)py, (int)w, (int)h, value, null);
				if (touch != null) {
					touch.SetPaint((int)x, (int)y);
				}
			}
			return true;
		}

		/// <summary>
		/// Like DrawScaledImage, but the destination size is the texture size times the side ratio.
		/// </summary>
		private void DrawSoftLabelImage(Graphics g, float x, float y, int imgId) {
			int[] t = TEXTURES[imgId];
			Image img = images_[t[T_IMG]];
			float ratio = GetSideViewRatio();
			int scaleW = (int)(t[T_W] * ratio);
			int scaleH = (int)(t[T_H] * ratio);
			float zoom = img.GetWidth() / (float)IMAGE_WIDTH[t[T_IMG]];
			g.DrawScaledImage(img, x + t[T_X], y + t[T_Y], scaleW, scaleH, (int)(t[T_U] * zoom + 0.5f), (int)(t[T_V] * zoom + 0.5f), (int)(t[T_W] * zoom + 0.5f), (int)(t[T_H] * zoom + 0.5f));
		}

		/// <summary>
		/// Draws a texture at its own size in the current units.
		/// </summary>
		private void DrawImage(Graphics g, float x, float y, int imgId) {
			int[] t = TEXTURES[imgId];
			DrawScaledImage(g, x, y, t[T_W], t[T_H], imgId);
		}

		/// <summary>
		/// The source rectangle is scaled by the image zoom and rounded to the nearest pixel. The
		/// destination is w by h at the position plus the texture offset. The image slot must
		/// already be loaded.
		/// </summary>
		private void DrawScaledImage(Graphics g, float x, float y, float w, float h, int imgId) {
			int[] t = TEXTURES[imgId];
			Image img = images_[t[T_IMG]];
			float zoom = img.GetWidth() / (float)IMAGE_WIDTH[t[T_IMG]];
			g.DrawScaledImage(img, x + t[T_X], y + t[T_Y], w, h, (int)(t[T_U] * zoom + 0.5f), (int)(t[T_V] * zoom + 0.5f), (int)(t[T_W] * zoom + 0.5f), (int)(t[T_H] * zoom + 0.5f));
		}

		public override void RotateClear() {
		}

		// ---------------------------------------------------------------------

		private float[] divisionArea_ = new float[3];
		/// <summary>
		/// Splits left to right into max equal columns separated by padding and returns the start,
		/// end and centre of column index. The result is one shared array that the next call
		/// overwrites. For 5 to 315 in 4 columns, each column is 77.5 wide, and index 1 runs from
		/// 82 to 160 with centre 121 after the int casts.
		/// </summary>
		private float[] GetDivisionArea(float left, float right, float padding, int index, int max) {
			// index goes through AppData.ClampMax with max - 1. A max of 1 returns the whole span.
			index = AppData.ClampMax(index, max - 1);
			if (max == 1) {
				divisionArea_[0] = left;
				divisionArea_[1] = right;
			} else {
				// 横幅は、端から余白の数を除いて均等割した値
				float width = (right - left - padding * (max - 1)) / max;
				// 開始位置は、横幅（後ろの余白を含む）に番号を掛けた値
				divisionArea_[0] = left + (int)(index * (width + padding) + 0.1f);
				// 終了位置は、開始位置から横幅を加算した値
				divisionArea_[1] = left + (int)(index * (width + padding) + width + 0.1f);
			}
			// 中央位置は、開始位置から、終了位置の半分を加算した値
			divisionArea_[2] = divisionArea_[0] + (divisionArea_[1] - divisionArea_[0]) / 2.0f;
			return divisionArea_;
		}
		
		/// <summary>
		/// Mode 0 turns the surface manager's layout mode off and passes NaN to the app's
		/// SetScaleRatio. Mode 1 turns layout mode on, and other values change nothing.
		/// </summary>
		public void SetLayoutMode(int mode) {
			SurfaceManager sm = (SurfaceManager) Canvas.GetInstance().GetSurfaceManager();
			if (mode == 0) {
				sm.SetLayoutMode(false);
				app_.SetScaleRatio(float.NaN);
			} else if (mode == 1) {
				sm.SetLayoutMode(true);
			}
		}
		
		public int GetLayoutMode() {
			return layoutMode_;
		}
		
		/// <summary>
		/// Draw fills the debug row for pages 0 and 1; any other value leaves only the option
		/// button.
		/// </summary>
		public void SetOptionPage(int page) {
			optionPage_ = page;
		}
		
		public int GetOptionPage() {
			return optionPage_;
		}

	}
}
