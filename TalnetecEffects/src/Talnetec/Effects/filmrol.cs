/*
 * Draws a horizontal strip of textured, alpha-blended quads that scrolls sideways like a film
 * reel. Each Draw call passes the timer value into every expression parameter as variable 0,
 * evaluates them, and emits eleven quads in identity modelview space.
 */
using System;

using Tao.OpenGl;

namespace Talnetec.Effects
{
	using Console = System.Console;
	public class FilmRol: Effect
	{
		public Parameter height = new Parameter("height of the filmrol", typeof(Parser), new Parser("1"));
		public Parameter yofs = new Parameter("y ofs", typeof(Parser), new Parser("0"));
		public Parameter uofs = new Parameter("x scroll position", typeof(Parser), new Parser("0"));
		public Parameter padding = new Parameter("padding between images", typeof(Parser), new Parser("0.05"));
		public Parameter alpha = new Parameter("", typeof(Parser), new Parser("0.9"));
		public Parameter texture = new Parameter("texture to use for film thingies", typeof(Texture));
		public Parameter timer = new Parameter("", typeof(double), 0.0);
		
		public FilmRol() {
			Console.WriteLine("filmrol constructor called");
		}
		~FilmRol() {
			Console.WriteLine("deinit called");
		}
		public override object Draw ()
		{
			Texture tex = (Texture)texture.Value;
			
			((Parser)this.height.Value).SetVar(0,(double) timer.Value);
			((Parser)uofs.Value).SetVar(0,(double) timer.Value);
			((Parser)yofs.Value).SetVar(0,(double) timer.Value);
			((Parser)this.alpha.Value).SetVar(0,(double) timer.Value);
			((Parser)padding.Value).SetVar(0,(double) timer.Value);
			
			
			// Depth testing is disabled so the strip draws regardless of existing depth.
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			tex.Bind();

			Gl.glEnable (Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			double yo = ((Parser)yofs.Value).Calculate();
			double uy = ((Parser)uofs.Value).Calculate();
			double height = ((Parser)this.height.Value).Calculate();
			double alpha = ((Parser)this.alpha.Value).Calculate();
			double del = ((Parser)this.padding.Value).Calculate();
			Gl.glColor4d(1.0, 1.0, 1.0, alpha);
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glBegin(Gl.GL_QUADS);

			// Frames keep a 4:3 aspect minus padding; height 1 and padding 0.05 give width 1.2833,
			// so frames repeat every 1.3333.
			double width = height*4/3-del;
			
			for(int i=-1; i<10; i++)
			{
				
				// The modulo keeps the scroll offset within one frame spacing, so the strip
				// repeats seamlessly; starting at i=-1 and shifting by -1 fills the left edge.
				double x = i*(width+del) + uy%(width+del) - 1;

				Gl.glTexCoord2d(0.0, 0.0);
				// Padding also insets each frame top and bottom.
				Gl.glVertex2d(x, yo+del);

				Gl.glTexCoord2d(1.0, 0.0);
				Gl.glVertex2d(x +width, yo+del);

				Gl.glTexCoord2d(1.0, 1.0);
				Gl.glVertex2d(x +width, yo+height-del);

				Gl.glTexCoord2d(0.0, 1.0);
				Gl.glVertex2d(x, yo+height-del);

			}

			Gl.glEnd();


			Gl.glPopMatrix();
			return 0;
		}
	}
	
}
