/*
 * Draws on-screen shortcut buttons in two phases. AddShortcut draws the sprite at once and queues
 * the arguments for its touch area. RegisterTouches then creates a touch component for each queued
 * button. A static list keeps every shortcut until removeAllShortcuts clears it. OnTouchEvent maps
 * a touched component back to its shortcut and, on a click, adds a button effect that uses the
 * same sprite.
 */
using bririlin.unity.ui;
using bririlin.unity.surface;
using java.util;
using surface;

namespace main {
	public class Shortcut {
		public enum Type{
			Affinity,
			Detail,
			Ok,
			GameSpeed
		}
		
		/// <summary>
		/// Rows are indexed by Type order. The columns follow TextureElement: seb index in
		/// resGame2_, default frame, full width and full height. Drawing uses half of each size.
		/// </summary>
		private static readonly int[][] Textures = {
			new int[]{  2,	0,	90,	90 },
			new int[]{  2,	1,	132,90 },
			new int[]{  2,	2,	90,	90 },
			new int[]{  20, 0,  92,	38 }
		};
		
		private enum TextureElement {
			Seb		= 0,
			Frame	= 1,
			Width	= 2,
			Height	= 3
		}
		
		private static AppData	apdat_	= AppData.GetInstance();
		private static GameView	view_	= GameView.GetInstance();
		/// <summary>
		/// Shared by all shortcuts. Entries stay until removeAllShortcuts, and RegisterTouches
		/// registers every entry in the list.
		/// </summary>
		private static Vector<Shortcut> shortcuts_ = new Vector<Shortcut>();
		
		private Type type_;
		/// <summary>
		/// The GameView.AddTouch arguments are held until RegisterTouches reads them.
		/// </summary>
		private object[] delayTouch_;
		private TouchComponent component_;
		private TouchMargin margin_;
		
		private int frame_;
		private bool scale_;
		
		public class TouchMargin{
			public int left_  ;
			public int right_ ;
			public int top_   ;
			public int bottom_;
			
			public TouchMargin(int left, int right, int top, int bottom){
				left_   = left;
				right_  = right;
				top_    = top;
				bottom_ = bottom;
			}
		}
		
		public static TouchMargin CreateTouchMargin(int left, int right, int top, int bottom){
			return new TouchMargin(left, right, top, bottom);
		}
		
		private Shortcut(Type type, object[] delayTouch, int frame, bool scale, TouchMargin margin){
			type_ = type;
			delayTouch_ = delayTouch;
			frame_ = frame;
			scale_ = scale;
			margin_ = margin;
		}
		
		public static void AddShortcut(Graphics g, Type type, int x, int y, int key, bool scaling=false, TouchMargin margin=null){
			int[] info = Textures[(int)type];
			int frame = info[(int)TextureElement.Frame];
			AddShortcut(g, type, x, y, key, frame, scaling, margin);
		}
		
		/// <summary>
		/// Draws at half the texture size. With scaling, only the touch rectangle is multiplied by
		/// the game form scale times the view scale ratio, both in percent; for example, 150 and
		/// 200 give 300, so x 10 becomes 30.
		/// </summary>
		public static void AddShortcut(Graphics g, Type type, int x, int y, int key, int frame, bool scaling=false, TouchMargin margin=null){
			int[] info = Textures[(int)type];
			int seb = info[(int)TextureElement.Seb];
			int width = info[(int)TextureElement.Width] / 2;
			int height = info[(int)TextureElement.Height] / 2;
			apdat_.DrawSebScale(g, x, y, apdat_.resGame2_.seb[seb], frame, width, height);
			
			if(scaling){
				int frmGameScale = apdat_.frmGame_.scale_;
				int screenScale = (int)view_.GetScaleRatio();
				int totalScaleRatio = frmGameScale * screenScale / 100;
				x = x * totalScaleRatio / 100;
				y = y * totalScaleRatio / 100;
				width = width * totalScaleRatio / 100;
				height = height * totalScaleRatio / 100;
			}
			
			// The element order must match the casts in RegisterTouches. The key is ORed with
			// 65536.
			shortcuts_.Add(new Shortcut(type, new object[]{ g, 5, x, y, width, height, 65536 | key }, frame, scaling, margin));
		}
		
		/// <summary>
		/// An optional margin becomes a TouchOption. component_ is stored so that OnTouchEvent can
		/// find the shortcut.
		/// </summary>
		public static void RegisterTouches(){
			foreach(Shortcut shortcut in shortcuts_){
				object[] register = shortcut.delayTouch_;
				TouchMargin m = shortcut.margin_;
				TouchOption op = null;
				if(m != null){
					op = TouchOption.Create().Margin(m.left_, m.right_, m.top_, m.bottom_);
				}
				shortcut.component_ = GameView.AddTouch((Graphics)register[0], (int)register[1], (int)register[2], (int)register[3], (int)register[4], (int)register[5], (int)register[6]
				                         ,op
				                         );
			}
		}
		
		public static void removeAllShortcuts(){
			shortcuts_.RemoveAllElements();
		}
		
		public static void OnTouchEvent(TouchEvent e){
			TouchComponent comp = e.component;
			Shortcut shortcut = searchShortcut(comp);
			if(shortcut == null){
				return;
			}
			// On a click, the effect is placed at the component's position. Its args hold the half
			// sizes, sprite elements 2 and 3, and the full sizes. When scale_ is set, the half
			// sizes are scaled by the form scale.
			if(e.type == TouchEvent.TOUCH_CLICK){
				int[] info = Textures[(int)shortcut.type_];
				int seb = info[(int)TextureElement.Seb];
				int width = info[(int)TextureElement.Width];
				int height = info[(int)TextureElement.Height];
				int frame = shortcut.frame_;
				Seb s = apdat_.resGame2_.seb[seb];
				int[] sprite = s.GetSprite(frame, 0);
				int imageId = sprite[1];
				Image image = apdat_.resGame2_.img[imageId];
				float[] args = 
					{ width   / 2f
					, height  / 2f
					, sprite[2]
					, sprite[3]
					, width
					, height };
				if(shortcut.scale_){
					args[0] = args[0] * apdat_.frmGame_.scale_ / 100;
					args[1] = args[1] * apdat_.frmGame_.scale_ / 100;
				}
				TouchEffect effect = view_.AddEffect(TouchEffect.ID_BUTTON, comp.x, comp.y, -1, null);
				effect.arg_ = new object[]{ image, args };
			}
		}
		
		/// <summary>
		/// Linear search by reference equality; returns null for components that are not shortcuts.
		/// </summary>
		private static Shortcut searchShortcut(TouchComponent component){
			foreach(Shortcut shortcut in shortcuts_){
				if(shortcut.component_ == component){
					return shortcut;
				}
			}
			return null;
		}
	}
}
