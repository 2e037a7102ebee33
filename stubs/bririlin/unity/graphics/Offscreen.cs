// Replacement for the maker's framework (bririlin.unity.graphics): render targets drawn by callbacks; a created offscreen renders each frame into its blank image.
using System.Collections.Generic;
using bririlin.unity.ui;

namespace bririlin.unity.graphics
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate void LayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static readonly List<Offscreen> offscreens_ = new List<Offscreen>();

		private readonly RenderMethod dynamicRender_;
		private readonly RenderMethod staticRender_;
		private readonly LayoutMethod layout_;
		private readonly Graphics graphics_ = new Graphics(false);

		public Image Image { get; private set; }
		public UnityEngine.GameObject gameObject { get; private set; }

		private Offscreen(Image image, RenderMethod dynamicRender, RenderMethod staticRender, LayoutMethod layout)
		{
			Image = image;
			dynamicRender_ = dynamicRender;
			staticRender_ = staticRender;
			layout_ = layout;
			gameObject = new UnityEngine.GameObject("Offscreen");
			gameObject.AddComponent<UnityEngine.Camera>();
		}

		// Draws into image once, at once.
		public static void Render(Image image, RenderMethod render)
		{
			Offscreen o = new Offscreen(image, render, null, null);
			o.graphics_.Reset();
			render(o.graphics_, o);
		}

		public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, LayoutMethod layout, int depth)
		{
			Offscreen o = new Offscreen(null, dynamicRender, staticRender, layout);
			o.Layout();
			offscreens_.Add(o);
			return o;
		}

		// A new image when the layout's size changes.
		private void Layout()
		{
			int w, h;
			Image.Format format;
			Image.Filter filter;
			layout_(out w, out h, out format, out filter);
			if (Image == null || Image.GetWidth() != w || Image.GetHeight() != h) {
				Image = Image.CreateImage(w, h, format, filter);
			}
		}

		// Each frame: the static layer, then the dynamic one.
		internal static void RenderAll()
		{
			foreach (Offscreen o in offscreens_.ToArray()) {
				o.Layout();
				o.graphics_.Reset();
				if (o.staticRender_ != null) {
					o.staticRender_(o.graphics_, o);
				}
				o.graphics_.Reset();
				o.dynamicRender_(o.graphics_, o);
			}
		}
	}
}
