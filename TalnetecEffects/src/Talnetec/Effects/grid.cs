using System;
using Tao.OpenGl;
using Talnetec;

namespace Talnetec.Effects {
	using Console = System.Console;
	/// <summary>
	/// Implement the draw method of the effect class a gl_quadstrip, and you will get a 2d monitor restricted to the width/height of the quad strip. Internal resolution is calculated using the vertex z coordinates. (which can for example be abused for obtaining different alpha levels). The generation of strips is done inefficiently, this is just a work around for stuplid gl lighting artefacts
	/// </summary>
	[xml_autodoc]
	public class Grid:Effect {
		public string Name="Grid";
		private float[] coord_u;
		private float[] coord_v;
		private float[] coord_alpha;
		private int width;
		private int height;
		private double counter;

		public Parameter u=new Parameter("texture u coordinate",typeof(Parser));
		public Parameter v=new Parameter("texture v coordinate",typeof(Parser));
		public Parameter alpha=new Parameter("alpha",typeof(Parser));

		public Parameter texture = new Parameter("texture object",typeof(Texture));
		public Parameter timer = new Parameter("tijd dingetje",typeof(double),0d);

		public Grid()
		{
			Console.WriteLine("init of grid called");
			width=24;
			height=16;

			coord_u=new float [width*height];
			coord_v=new float [width*height];
			coord_alpha=new float [width*height];
		}

		public void Initialize()
		{
			Console.WriteLine("initialize called");
		}

		public void Deinitialize()
		{
			Console.WriteLine("deinitialize called");
		}

		~Grid()
		{
			Console.WriteLine("deinit called");
		}

		/// <summary>	
		/// Render the effect.
		/// </summary>
		public override object Draw()
		{
			Texture tex=(Texture)texture.Value;
			Parser parser_u=(Parser)u.Value;
			Parser parser_v=(Parser)v.Value;
			Parser parser_alpha=(Parser)alpha.Value;

			// Parsers are fed the timer value as given; the later increment of counter is
			// overwritten on the next call.
			counter=(double)timer.Value;
			parser_u.SetVar(0,counter);
			parser_v.SetVar(0,counter);
			parser_alpha.SetVar(0,counter);
			counter+=0.1f;

			/* draw the effect */
			Gl.glEnable(Gl.GL_BLEND);
			// Per-vertex alpha from the alpha formula only fades the texture because blending is
			// on with this function.
			Gl.glBlendFunc (Gl.GL_SRC_ALPHA,Gl.GL_ONE_MINUS_SRC_ALPHA);
			Gl.glDisable(Gl.GL_DEPTH_TEST);

			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();

			// The projection maps grid indices straight to the viewport: x 0..23 spans the full
			// width and y 0..15 the full height, with y flipped so row 0 is at the top.
			Gl.glOrtho(0, width - 1, height - 1, 0, -10, 10);

				// draw background tex
			tex.Bind();
			Gl.glEnable(Gl.GL_TEXTURE_2D);

			// Formula variables are set per point before evaluation: slot 0 holds the timer value,
			// slot 1 holds x/width, slot 2 holds y/height, so both run from 0 up to just under 1
			// (x=23 gives 23/24).
			for(int y=0;y<height;y++) {
				parser_u.SetVar(2,(double)y/height);
				parser_v.SetVar(2,(double)y/height);
				parser_alpha.SetVar(2,(double)y/height);
				for(int x=0;x<width;x++) {
					parser_u.SetVar(1,(double)x/width);
					parser_v.SetVar(1,(double)x/width);
					parser_alpha.SetVar(1,(double)x/width);
					coord_u[y*width+x]=(float)parser_u.Calculate();
					coord_v[y*width+x]=(float)parser_v.Calculate();
					coord_alpha[y*width+x]=(float)parser_alpha.Calculate();
				}
			}

			// Each strip joins row y to row y+1, so 16 rows give 15 strips of 48 vertices; a
			// separate glBegin per row keeps strips from being linked across rows.
			for(int y=0;y<height-1;y++) {
				Gl.glBegin(Gl.GL_TRIANGLE_STRIP);
				for(int x=0;x<width;x++) {
					Gl.glColor4d(1,1,1,coord_alpha[y*width+x]);
					Gl.glTexCoord2f(coord_u[y*width+x],coord_v[y*width+x]);
					Gl.glVertex2d(x,y);

					Gl.glColor4d(1,1,1,coord_alpha[(y+1)*width+x]);
					Gl.glTexCoord2f(coord_u[(y+1)*width+x],coord_v[(y+1)*width+x]);
					Gl.glVertex2d(x,y+1);
				}
				Gl.glEnd();
			}

			Gl.glPopMatrix();

			return null;			
		}
	}
}
